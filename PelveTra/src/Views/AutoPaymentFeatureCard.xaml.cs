/*
 * Code-behind for a ContentView; its constructor only loads the layout declared in the paired XAML
 * markup.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

namespace PelveTra.Views;

public partial class AutoPaymentFeatureCard : ContentView
{
	public AutoPaymentFeatureCard()
	{
		InitializeComponent();
	}
}
