/*
 * A MAUI content view whose visual elements are built from markup when constructed.
 */
namespace PelveTra.Views
{
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using Microsoft.Maui.Graphics;
    public partial class CurrentTransactionItemTemplate : global::Microsoft.Maui.Controls.ContentView
    {
        
        public CurrentTransactionItemTemplate()
        {
            // Builds the elements from the XAML; without this call the view stays empty.
            this.InitializeComponent();
        }
    }
}
