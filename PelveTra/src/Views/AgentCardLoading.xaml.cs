/*
 * Code-behind for a ContentView whose whole layout comes from its paired XAML markup.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using PelveTra.Controls;
using BindingMode = Microsoft.Maui.Controls.BindingMode;



namespace PelveTra.Views;

public partial class AgentCardLoading : ContentView
{
	public AgentCardLoading()
	{
		// Builds the XAML-declared elements; no other setup runs.
		InitializeComponent();
	}
}
