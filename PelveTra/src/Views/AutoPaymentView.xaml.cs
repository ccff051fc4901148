namespace PelveTra.Views;

public partial class AutoPaymentView : LoggedInBaseView
{
    /// <summary>
    /// Lists the policies on which an automatic payment can be set up; the chosen one goes on to
    /// the payment screen.
    /// </summary>
    public AutoPaymentView()
    {
        InitializeComponent();
    }
}
