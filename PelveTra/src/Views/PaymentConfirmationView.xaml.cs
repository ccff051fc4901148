namespace PelveTra.Views;

public partial class PaymentConfirmationView : LoggedInBaseView
{
    /// <summary>
    /// Step 2 of a payment: the amount, date, frequency and bank account to review before the
    /// payment is submitted.
    /// </summary>
    public PaymentConfirmationView()
    {
        InitializeComponent();
    }
}
