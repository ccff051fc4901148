/*
 * Reusable MAUI content view whose layout comes entirely from its paired XAML markup.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Media;

namespace PelveTra.Views
{
	public partial class EmptyDataLayout : ContentView
	{
		public EmptyDataLayout()
		{
			// Builds the XAML-declared children; without this call the view renders nothing.
			InitializeComponent();
		}
	}
}
