/*
 * Clears the view model's error message whenever a required property changes, and shows a tooltip
 * whose text is chosen by the tapped row's label caption. InitializeControls subscribes to
 * CurrentViewModel's PropertyChanged, and the handler writes through ChangeAllocationsVM.
 */
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class ChangeAllocationsView : LoggedInBaseView
{
    /// <summary>
    /// Falls back to a new, unbound instance when BindingContext is null or of another type.
    /// </summary>
    public ChangeAllocationsViewModel ChangeAllocationsVM => BindingContext as ChangeAllocationsViewModel ?? new ChangeAllocationsViewModel();

    public ChangeAllocationsView()
    {
        InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        // Each call to InitializeControls adds another subscription.
        CurrentViewModel.PropertyChanged += OnChangeAllocationsViewModelPropertyChanged;
    }

    private void OnChangeAllocationsViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only names listed in requiredProperties clear the message, so editing a required field
        // removes an earlier validation error while other property changes leave it showing.
        if (ChangeAllocationsViewModel.requiredProperties.Contains(e.PropertyName))
        {
            ChangeAllocationsVM.ErrorText = string.Empty;
        }
    }

    private void OnTooltipTapped(object? sender, TappedEventArgs e)
    {
        // Assumes the tapped layout holds a Label at index 0, whose text picks the description,
        // and an Image at index 1, which anchors the tooltip inside step1's scroll view.
        var layout = (HorizontalStackLayout)sender!;
        string toolTipDescription = GetTooltipDescription((layout.Children[0] as Label)!.Text);
        DisplayTooltip(step1.ContentScrollView, (Image)layout.Children[1], toolTipDescription);
    }

    /// <summary>
    /// Matching is exact and case-sensitive on the label caption; any caption not listed yields an
    /// empty description.
    /// </summary>
    private static string GetTooltipDescription(string lblText) => lblText switch
    {
        "Premium Payments" => "When activated, new premium is moved to a Systematic Allocation Account " +
                              "on the 21st of each month following the payment. It’s a convenient way " +
                              "to spread out a large premium payment into index strategies throughout the year.",
        "Index Segments" => "Eligible renewal index segments will be automatically moved to Systematic Allocation " +
                            "Account on the renewal date.  Each month on the 21st 1/12th of the renewal segment " +
                            "will be moved to the new index segments.",
        "Existing Amounts" => "Amounts can be transferred from and to any interest account type available on the next " +
                              "reset date. Transfers are made in last in, first out basis.",
        "Future Premiums" => "These new instructions will be effective on the date we receive them " +
                             "and any existing amounts will remain in their current allocation, unless above is selected.",
        _ => string.Empty
    };
}
