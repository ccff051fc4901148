/*
 * Backs a XAML content view whose constructor only builds its markup-defined layout.
 */
namespace PelveTra.Views;

public partial class ChangeBeneficiariesStep3 : ContentView
{
    public ChangeBeneficiariesStep3()
    {
        InitializeComponent();
    }
}
