/*
 * MAUI view code-behind whose layout comes entirely from the paired XAML.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelveTra.Views;

public partial class NBPolicyCardTemplate : ContentView
{
	public NBPolicyCardTemplate()
	{
		// Builds the XAML-defined children; without it the view renders empty.
		InitializeComponent();
	}
}
