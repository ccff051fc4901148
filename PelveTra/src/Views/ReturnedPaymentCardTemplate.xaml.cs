/*
 * Forwards the card's pay-now and close handlers as public events, each carrying the card's
 * current BindingContext so subscribers know which item was tapped.
 */
using Microsoft.Maui.Controls;
using System;

namespace PelveTra.Views;

public partial class ReturnedPaymentCardTemplate : ContentView
{
    public ReturnedPaymentCardTemplate()
    {
        InitializeComponent();
    }

    public event EventHandler<TappedEventArgs> PayNowTapped;

    private void OnPayNowTapped(object sender, EventArgs e)
    {
        // Sender is this card rather than the tapped element, and nothing is raised without
        // subscribers.
        PayNowTapped?.Invoke(this, new TappedEventArgs(BindingContext));
    }

    public event EventHandler<TappedEventArgs> CloseTapped;

    private void OnCloseTapped(object sender, EventArgs e)
    {
        CloseTapped?.Invoke(this, new TappedEventArgs(BindingContext));
    }
}
