using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class EFTAdditionalPaymentLayout : ContentView
{
    /// <summary>
    /// An additional payment for a policy whose premium is drafted from the bank: only another
    /// amount can be paid.
    /// </summary>
    public EFTAdditionalPaymentLayout()
    {
        InitializeComponent();
    }

    private void OnAdditionalAmountTextChanged(object sender, TextChangedEventArgs e)
    {
        if (BindingContext is ProcessPaymentViewModel processPaymentVM && processPaymentVM.CurrentPaymentInfo != null)
        {
            processPaymentVM.CurrentPaymentInfo.IsOtherAmount = !string.IsNullOrWhiteSpace(e.NewTextValue);
        }
    }
}
