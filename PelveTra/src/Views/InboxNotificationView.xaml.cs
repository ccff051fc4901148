
/*
 * Code-behind for a LoggedInBaseView subclass whose page is defined in XAML.
 */
namespace PelveTra.Views;
public partial class InboxNotificationView : LoggedInBaseView
{
	public InboxNotificationView()
	{
		// Loads the paired XAML; named elements are null until this runs.
		InitializeComponent();
	}
}
