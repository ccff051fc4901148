/*
 * Code-behind for a content view whose layout is declared in XAML.
 */
using PelveTra.Utilities;

namespace PelveTra.Views;

public partial class PaymentHistoryItemTemplate : ContentView
{
	public PaymentHistoryItemTemplate()
	{
		// Builds the XAML-declared controls, so it must run before using them.
		InitializeComponent();
	}
}
