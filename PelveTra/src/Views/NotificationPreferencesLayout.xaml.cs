
/*
 * Partial code-behind class whose constructor only loads the elements declared in its XAML markup.
 */
namespace PelveTra.Views;

public partial class NotificationPreferencesLayout
{
	public NotificationPreferencesLayout()
	{
		InitializeComponent();
	}
}
