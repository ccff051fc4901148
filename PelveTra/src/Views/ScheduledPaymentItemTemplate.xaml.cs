/*
 * Tapping a scheduled payment item passes its bound PaymentInfo to the parent view model's
 * OpenScheduledPaymentDetailsCommand.
 */
using PelveTra.ViewModels;
using PelveTra.Models;

namespace PelveTra.Views;

public partial class ScheduledPaymentItemTemplate : ContentView
{
    public ScheduledPaymentItemTemplate()
    {
        InitializeComponent();    
    }
    
    private void OnViewDetailsTapped(object sender, EventArgs e)
    {
        // Nothing runs unless this item is bound to a PaymentInfo and its direct parent's context
        // is a PaymentsViewModel.
        if (BindingContext is PaymentInfo paymentInfo && 
            Parent?.BindingContext is PaymentsViewModel viewModel)
        {
            viewModel.OpenScheduledPaymentDetailsCommand.Execute(paymentInfo);
        }
    }
}
