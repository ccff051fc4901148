namespace PelveTra.Views;

public partial class SendEmailView : LoggedInBaseView
{
    /// <summary>
    /// Compose a message or feedback to customer service, optionally about one policy.
    /// </summary>
    public SendEmailView()
    {
        InitializeComponent();
    }
}
