/*
 * Code-behind whose constructor builds the view's controls from its XAML markup.
 */
namespace PelveTra.Views
{
    public partial class ChangeBeneficiariesView : LoggedInBaseView
    {
        public ChangeBeneficiariesView()
        {
            // Creates the XAML-declared elements; named elements are null before this runs.
            InitializeComponent();
        }
    }
}
