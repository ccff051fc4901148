namespace PelveTra.Views;

public partial class ChangeAllocationsStep1 : ContentView
{
    /// <summary>
    /// Raised when an option caption with an info icon is tapped; the sender is the
    /// HorizontalStackLayout holding the caption Label and the info Image.
    /// </summary>
    public event EventHandler<TappedEventArgs> TooltipTapped;

    /// <summary>
    /// Gets the scroll view of the step, so the page can place tooltips over it.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    /// <summary>
    /// Step 1 of change allocations: the strategy percentages with their total, and the
    /// allocation options of the policy.
    /// </summary>
    public ChangeAllocationsStep1()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Shows the pinned total while the total under the list lies below the visible part of the
    /// scroll view, and hides it once that total scrolls into view.
    /// </summary>
    public void SetTotalOverlayVisibility()
    {
        totalOverlay.IsVisible = inlineTotal.Y + inlineTotal.Height > scrollView.ScrollY + scrollView.Height;
    }

    private void OnScrolled(object sender, ScrolledEventArgs e)
    {
        SetTotalOverlayVisibility();
    }

    private void OnTooltipTapped(object sender, TappedEventArgs e)
    {
        TooltipTapped?.Invoke(sender, e);
    }
}
