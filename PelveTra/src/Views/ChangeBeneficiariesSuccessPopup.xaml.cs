/*
 * Code-behind for a .NET MAUI content view whose constructor builds its XAML-defined layout.
 */
using Microsoft.Maui.Controls;
namespace PelveTra.Views; 
public partial class ChangeBeneficiariesSuccessPopup : ContentView
{
	public ChangeBeneficiariesSuccessPopup()
	{
		InitializeComponent();
	}
}
