/*
 * Code-behind for a MAUI content view whose layout is defined in its XAML markup.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using System.Data.Common;
using System.Text.Json;

namespace PelveTra.Views;

public partial class ErrorPopup : ContentView
{
    public ErrorPopup()
	{
		// Builds the view from the XAML; without this call the view shows nothing and its named
		// elements stay null.
		this.InitializeComponent();

	}
}
