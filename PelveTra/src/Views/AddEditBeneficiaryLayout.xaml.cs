/*
 * Content view whose constructor only loads the layout declared in its XAML markup.
 */
using PelveTra.Controls;

namespace PelveTra.Views
{
    public partial class AddEditBeneficiaryLayout : ContentView
    {
        public AddEditBeneficiaryLayout()
        {
            InitializeComponent();
        }
    }
}
