/*
 * Code-behind for a content view whose whole layout comes from compiled XAML markup.
 */
namespace PelveTra.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PaymentHistoryItemLoading : ContentView
{
	public PaymentHistoryItemLoading()
	{
		InitializeComponent();
	}
}
