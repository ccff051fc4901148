/*
 * Backs a MAUI content view whose only setup is loading its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace PelveTra.Views;

public partial class PremiumLapseWarningPopup : ContentView
{
    public PremiumLapseWarningPopup()
    {
        // Builds the elements declared in the XAML layout.
        InitializeComponent();
    }
}
