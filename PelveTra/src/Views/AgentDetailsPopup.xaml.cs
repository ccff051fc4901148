/*
 * Code-behind for a MAUI content view whose layout is declared in XAML.
 */
using Microsoft.Maui.Controls;

namespace PelveTra.Views
{
    public partial class AgentDetailsPopup : ContentView
    {
        public AgentDetailsPopup()
        {
            // Builds the XAML-declared elements, so named children exist only after this call.
            InitializeComponent();
        }
    }
}
