namespace PelveTra.Views;

public partial class ChangeBeneficiariesStep2 : ContentView
{
    /// <summary>
    /// Step 2 of change beneficiaries: the authorizing signature and contact details.
    /// </summary>
    public ChangeBeneficiariesStep2()
    {
        InitializeComponent();
    }
}
