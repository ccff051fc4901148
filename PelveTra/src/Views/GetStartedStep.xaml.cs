/*
 * Builds a content view whose layout and controls are declared in its paired XAML markup.
 */
using System.Runtime.CompilerServices;

namespace PelveTra.Views;

public partial class GetStartedStep : ContentView
{
    public GetStartedStep()
    {
        InitializeComponent();
    }
}
