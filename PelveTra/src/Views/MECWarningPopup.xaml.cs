/*
 * Code-behind for a XAML-defined content view whose constructor loads its markup.
 */
namespace PelveTra.Views
{
    public partial class MECWarningPopup : ContentView
    {
        public MECWarningPopup()
        {
            InitializeComponent();
        }
    }
}
