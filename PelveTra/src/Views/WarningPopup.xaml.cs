namespace PelveTra.Views;

/// <summary>
/// Displays a warning popup UI component with a title, message, and Cancel/Continue action buttons.
/// </summary>
public partial class WarningPopup : ContentView
{
	/// <summary>
	/// Initializes a new instance of the <see cref="WarningPopup"/> class.
	/// </summary>
	public WarningPopup()
	{
		// Builds the XAML tree; no bindings resolve until a BindingContext with the Warning
		// properties is set.
		InitializeComponent();
	}
}
