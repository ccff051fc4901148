/*
 * Code-behind for a content view that only builds its layout from compiled XAML markup.
 */
namespace PelveTra.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CurrentPaymentItemTemplate : ContentView
{
	public CurrentPaymentItemTemplate()
	{
		InitializeComponent();
	}
}
