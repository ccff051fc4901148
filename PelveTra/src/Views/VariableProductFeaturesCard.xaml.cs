using Microsoft.Maui.Platform;
using Microsoft.VisualBasic;
using PelveTra.Controls;

namespace PelveTra.Views;

public partial class VariableProductFeaturesCard : ContentView
{
    public VariableProductFeaturesCard()
    {
        InitializeComponent();
    }

	/// <summary>
	/// All info rows raise this one event; sender is the tapped row's layout, so subscribers must
	/// use it to tell which tooltip to show.
	/// </summary>
	public event EventHandler<TappedEventArgs>? TooltipTapped;

    // Handler that simply forwards the tap to subscribers of TooltipTapped
    private void OnTooltipTapped(object sender, TappedEventArgs e) =>
        TooltipTapped?.Invoke(sender, e);
}
