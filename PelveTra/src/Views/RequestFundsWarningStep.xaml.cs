/*
 * Code-behind for a MAUI view whose content is defined entirely in XAML.
 */
using Microsoft.Maui.Controls;

namespace PelveTra.Views
{
    public partial class RequestFundsWarningStep : ContentView
    {
        public RequestFundsWarningStep()
        {
            // Loads the XAML markup, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
