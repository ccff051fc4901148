/*
 * Content view whose constructor only builds its layout from the paired XAML markup.
 */
namespace PelveTra.Views;

public partial class MelleliaGifLoadingIndicator : ContentView
{
    public MelleliaGifLoadingIndicator()
	{
		InitializeComponent();
	}
}
