/*
 * Code-behind for a MAUI view whose content is declared in XAML.
 */
using Microsoft.Maui.Controls;

namespace PelveTra.Views
{
	public partial class EditPaymentAlertPopup : ContentView
	{
		public EditPaymentAlertPopup()
		{
			// Builds the XAML-declared children; they are unset before this call.
			InitializeComponent();
		}
	}
}
