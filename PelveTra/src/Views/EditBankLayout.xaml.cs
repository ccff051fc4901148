namespace PelveTra.Views;

public partial class EditBankLayout : ContentView
{
    /// <summary>
    /// Inline form for the bank account of a payment: routing number (the bank's name shows once
    /// it is known), account number typed twice, and account type.
    /// </summary>
    public EditBankLayout()
    {
        InitializeComponent();

        // Return key moves from the routing number to the account number.
        entryRoutingNumber.KeypadReturnKeyTapped += (sender, e) => entryAccountNumber.TextEntry.Focus();
    }
}
