/*
 * Code-behind for a MAUI content view whose XAML markup is compiled at build time.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;



namespace PelveTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestFundsSuccessPopup : ContentView
    {
        public RequestFundsSuccessPopup()
        {
            // Builds the child elements declared in the XAML; without this call the view renders
            // empty.
            InitializeComponent();
        }
    }
}
