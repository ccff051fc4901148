
/*
 * Loads the view's XAML, then sizes its leaf image by screen height.
 */
namespace PelveTra.Views;
public partial class GoPaperlessStep : ContentView
{
    public GoPaperlessStep()
    {
        InitializeComponent();

        // Runs after InitializeComponent creates the image; square size: 700 gives 150, 701 gives
        // 180.
        leafAnimationImage.HeightRequest = leafAnimationImage.WidthRequest = App.ScreenHeight > 700 ? 180 : 150;
    }
}
