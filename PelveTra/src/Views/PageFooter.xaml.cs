namespace PelveTra.Views;

public partial class PageFooter : ContentView
{
    /// <summary>
    /// The three footer tabs (home, payments, inbox). Each page's view model sets the tab images,
    /// colours and accessibility texts, and FooterNavigationCommand opens the tapped tab.
    /// </summary>
    public PageFooter()
    {
        InitializeComponent();
    }
}
