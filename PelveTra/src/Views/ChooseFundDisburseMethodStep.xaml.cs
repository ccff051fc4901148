/*
 * A .NET MAUI content view whose constructor builds its XAML-declared layout.
 */
using Microsoft.Maui.Controls;

namespace PelveTra.Views
{
    public partial class ChooseFundDisburseMethodStep : ContentView
    {
        public ChooseFundDisburseMethodStep()
        {
            InitializeComponent();
        }
    }
}
