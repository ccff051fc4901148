using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
namespace PelveTra.Views;
public partial class LoadingIndicator : ContentView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LoadingIndicator" /> class.
    /// </summary>
    public LoadingIndicator()
    {
        // The XAML blocks taps behind the overlay while it is visible.
        InitializeComponent();
    }
}
