/*
 * Code-behind for a MAUI ContentView whose constructor only builds the controls declared in its
 * paired XAML.
 */
namespace PelveTra.Views
{
    public partial class ScheduledPaymentItemLoading : Microsoft.Maui.Controls.ContentView
    {

        public ScheduledPaymentItemLoading()
        {
            InitializeComponent();
        }
    }
}
