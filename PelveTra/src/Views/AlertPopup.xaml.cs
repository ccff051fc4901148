
/*
 * Code-behind for a content view whose constructor only loads its XAML-defined layout.
 */
#nullable disable

namespace PelveTra.Views
{
    public partial class AlertPopup : ContentView
    {
        public AlertPopup()
        {
            InitializeComponent();
        }
    }
}
