/*
 * MAUI ContentView code-behind whose layout is defined in XAML.
 */
using Microsoft.Maui.Controls;

namespace PelveTra.Views;

public partial class PolicyActivationCardTemplate : ContentView
{
    public PolicyActivationCardTemplate()
    {
        // Builds the XAML-defined child controls.
        InitializeComponent();
    }
}
