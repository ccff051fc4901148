using PelveTra.Models;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class AnnuityLoanPaymentLayout : ContentView
{
    /// <summary>
    /// Gets the payment being entered, or null before the page's view model is bound.
    /// </summary>
    private PaymentInfo CurrentPaymentInfo => (BindingContext as ProcessPaymentViewModel)?.CurrentPaymentInfo;

    /// <summary>
    /// The amount of an annuity loan payment: the loan interest, the amount due or another amount.
    /// Exactly one of IsInterestAmount, IsDueAmount and IsOtherAmount is set.
    /// </summary>
    public AnnuityLoanPaymentLayout()
    {
        InitializeComponent();
    }

    private void OnInterestAmountTapped(object sender, TappedEventArgs e)
    {
        if (CurrentPaymentInfo is not PaymentInfo paymentInfo)
            return;

        paymentInfo.NewPaymentAmount = string.Empty;
        paymentInfo.IsInterestAmount = true;
        paymentInfo.IsDueAmount = paymentInfo.IsOtherAmount = false;
    }

    private void OnDueAmountTapped(object sender, TappedEventArgs e)
    {
        if (CurrentPaymentInfo is not PaymentInfo paymentInfo)
            return;

        paymentInfo.NewPaymentAmount = string.Empty;
        paymentInfo.IsDueAmount = true;
        paymentInfo.IsInterestAmount = paymentInfo.IsOtherAmount = false;
    }

    private void OnOtherAmountTextChanged(object sender, TextChangedEventArgs e)
    {
        // Typing an amount chooses "other amount"; clearing it leaves the choice to the taps above.
        if (CurrentPaymentInfo is not PaymentInfo paymentInfo || string.IsNullOrWhiteSpace(e.NewTextValue))
            return;

        paymentInfo.IsOtherAmount = true;
        paymentInfo.IsDueAmount = paymentInfo.IsInterestAmount = false;
    }
}
