
/*
 * A MAUI content view whose constructor only builds the controls declared in its XAML.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PelveTra.Views
{
    public partial class FaveRiderSelection : ContentView
    {
       

        public FaveRiderSelection()
        {             
            InitializeComponent();
        }
    }
}
