/*
 * Shows a view whose layout comes entirely from its XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using PelveTra.Controls;

namespace PelveTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactTPAAgentCard : ContentView
    {
        public ContactTPAAgentCard()
        {
            // Builds the XAML-declared children; named elements stay null until this returns.
            InitializeComponent();
        }
    }
}
