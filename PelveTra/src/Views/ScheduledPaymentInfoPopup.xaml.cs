/*
 * Code-behind for a content view; its constructor only loads the XAML-defined layout.
 */
namespace PelveTra.Views;

public partial class ScheduledPaymentInfoPopup : ContentView
{
	public ScheduledPaymentInfoPopup()
	{
		InitializeComponent();
	}
}
