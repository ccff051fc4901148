namespace PelveTra.Views;

public partial class BeneficiaryItemTemplate : ContentView
{
    /// <summary>
    /// One beneficiary card: name, relationship and share of the benefit.
    /// </summary>
    public BeneficiaryItemTemplate()
    {
        InitializeComponent();
    }
}
