
/*
 * A content view whose constructor only builds its layout from the paired XAML markup.
 */
namespace PelveTra.Views;

public partial class ContactPreferencesLayout : ContentView
{
	public ContactPreferencesLayout()
	{
		InitializeComponent();
	}
}
