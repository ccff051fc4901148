namespace PelveTra.Views;

public partial class PolicyDetailsTab : ContentView
{
    /// <summary>
    /// Raised when a caption with an info icon is tapped; the sender is the HorizontalStackLayout
    /// holding the caption Label and the info Image, whose text names the tooltip.
    /// </summary>
    public event EventHandler<TappedEventArgs> TooltipTapped;

    /// <summary>
    /// Gets the scroll view of the tab, so the host can place tooltips over it.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    /// <summary>
    /// The "DETAILS" tab: policy, coverage and owner details of the DetailInfo the page loads,
    /// then the additional benefits and variable product feature cards.
    /// </summary>
    public PolicyDetailsTab()
    {
        InitializeComponent();
    }

    private void OnTooltipTapped(object sender, TappedEventArgs e)
    {
        TooltipTapped?.Invoke(sender, e);
    }
}
