namespace PelveTra.Views;

public partial class FeedbackPopup : ContentView
{
    /// <summary>
    /// Overlay shown after a rating: "SHARE" goes on to a review or the feedback form, Close only
    /// closes it. Bindings resolve against the home page's view model.
    /// </summary>
    public FeedbackPopup()
    {
        InitializeComponent();
    }
}
