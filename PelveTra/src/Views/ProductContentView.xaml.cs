/*
 * XAML code-behind view whose constructor builds its markup-defined layout via
 * InitializeComponent.
 */
namespace PelveTra.Views;

public partial class ProductContentView : LoggedInBaseView
{
	public ProductContentView()
    {
        InitializeComponent();
    }
}
