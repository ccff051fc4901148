/*
 * Code-behind for a BaseView subclass whose content is defined entirely in its XAML markup, loaded
 * on construction.
 */
namespace PelveTra.Views;

public partial class WelcomeSetupView : BaseView
{
	public WelcomeSetupView()
	{
		InitializeComponent();
	}
}
