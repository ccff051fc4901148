namespace PelveTra.Views;

public partial class AppUpgradeView : BaseView
{
    /// <summary>
    /// Tells the user that a newer version of the app exists: Update opens the store, and the
    /// upgrade can be skipped unless it is mandatory.
    /// </summary>
    public AppUpgradeView()
    {
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the back press; the page is left through its own buttons.
        return true;
    }
}
