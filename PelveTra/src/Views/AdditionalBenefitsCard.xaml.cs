/*
 * A MAUI content view that re-raises taps handled by OnTooltipTapped as its own TooltipTapped
 * event.
 */
using Microsoft.Maui.Controls;

namespace PelveTra.Views;

public partial class AdditionalBenefitsCard : ContentView
{
    public AdditionalBenefitsCard()
    {
        InitializeComponent();
    }

    public event EventHandler<TappedEventArgs> TooltipTapped;

    private void OnTooltipTapped(object sender, TappedEventArgs e)
    {
        // The original sender and arguments pass through unchanged, and the tap is ignored if
        // nobody has subscribed.
        TooltipTapped?.Invoke(sender, e);
    }
}
