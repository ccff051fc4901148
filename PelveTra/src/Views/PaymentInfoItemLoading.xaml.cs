/*
 * MAUI content view whose constructor only builds its XAML-defined layout.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Runtime.CompilerServices;

namespace PelveTra.Views;

public partial class PaymentInfoItemLoading : ContentView
{
    public PaymentInfoItemLoading()
	{
		// Named child elements from the XAML exist only after this call.
		InitializeComponent ();
	}
}
