/*
 * Defines a MAUI content view whose whole layout comes from its XAML markup.
 */
using Microsoft.Maui.Controls;
using Colors = Microsoft.Maui.Graphics.Colors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Shapes;
using Border = Microsoft.Maui.Controls.Border;
using PelveTra.Controls;

namespace PelveTra.Views;

public partial class BlogCard : ContentView
{
	public BlogCard()
	{
		// Builds the visual tree from XAML, so named elements stay null until this runs.
		this.InitializeComponent();
	}
}
