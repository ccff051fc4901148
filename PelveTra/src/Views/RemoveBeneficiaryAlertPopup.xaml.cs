
/*
 * Code-behind for a XAML view; it only loads its markup.
 */
namespace PelveTra.Views;

public partial class RemoveBeneficiaryAlertPopup : ContentView
{
	public RemoveBeneficiaryAlertPopup()
	{
		// Builds the controls declared in the paired XAML.
		InitializeComponent();
    }
}
