/*
 * Code-behind view whose constructor only builds its declared components.
 */
using PelveTra.Controls;
using System.Diagnostics.CodeAnalysis;

namespace PelveTra.Views;

public partial class ConsentToBusinessStep : ContentView
{
    public ConsentToBusinessStep()
    {
        InitializeComponent();
    }
}
