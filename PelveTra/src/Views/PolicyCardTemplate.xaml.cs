/*
 * Code-behind view whose constructor only builds its XAML-declared content.
 */
using PelveTra.Controls;

namespace PelveTra.Views;

public partial class PolicyCardTemplate : ContentView
{
	public PolicyCardTemplate()
	{
		InitializeComponent();
	}
}
