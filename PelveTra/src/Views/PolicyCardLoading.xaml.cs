/*
 * A MAUI ContentView whose constructor only builds the layout declared in its XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using PelveTra.Controls;

namespace PelveTra.Views;

public partial class PolicyCardLoading : ContentView
{
    public PolicyCardLoading()
    {
        InitializeComponent();
    }
}
