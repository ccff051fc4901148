/*
 * Code-behind for a XAML layout that forwards tooltip taps to outside subscribers and turns off
 * the renew option on its bound view model when the new-allocation switch goes off.
 */
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class LifeAllocationOptionsLayout
{
    public LifeAllocationOptionsLayout()
	{
		InitializeComponent();
	}

    public event EventHandler<TappedEventArgs> TooltipTapped;

    private void OnTooltipTapped(object sender, TappedEventArgs e)
    {
        TooltipTapped?.Invoke(sender, e);
    }

    private void OnNewAllocationToggled(object sender, ToggledEventArgs e)
    {
        // Runs only when the binding context is the allocations view model and its new-allocation
        // flag is false; in every other case nothing changes.
        if (BindingContext is ChangeAllocationsViewModel viewModel && !viewModel.IsNewAllocationActivated)
        {
            viewModel.IsRenewAllocationActivated = false;
        }
    }
}
