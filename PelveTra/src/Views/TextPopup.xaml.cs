/*
 * A MAUI content view that does nothing beyond building its markup-declared controls when
 * constructed.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;


namespace PelveTra.Views;

public partial class TextPopup : ContentView
{
    public TextPopup()
    {
        InitializeComponent();
    }
}
