/*
 * MAUI content view whose constructor only builds its XAML-defined layout.
 */
namespace PelveTra.Views
{
    public partial class SetupDeviceBiometricsPopup : global::Microsoft.Maui.Controls.ContentView
    {
        
        public SetupDeviceBiometricsPopup()
        {
            InitializeComponent();
        }
    }
}
