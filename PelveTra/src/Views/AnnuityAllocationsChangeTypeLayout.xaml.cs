/*
 * Loads the view's XAML layout and re-raises tooltip taps to outside listeners through the public
 * TooltipTapped event.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace PelveTra.Views;

public partial class AnnuityAllocationsChangeTypeLayout : ContentView
{
  public event EventHandler<TappedEventArgs> TooltipTapped;
  public AnnuityAllocationsChangeTypeLayout()
  {
    InitializeComponent();
  }

  private void OnTooltipTapped(object sender, TappedEventArgs e)
  {
    // Passes the original sender and arguments unchanged, and does nothing when no handler is
    // subscribed.
    TooltipTapped?.Invoke(sender, e);
  }
}
