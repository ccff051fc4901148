
/*
 * Landing view that sizes its background image to the screen.
 */
namespace PelveTra.Views;

public partial class FirstTimeLandingView : BaseView
{
	public FirstTimeLandingView()
	{
		InitializeComponent();

        // This runs after InitializeComponent so that backgroundImage exists. For example, a
        // screen height of 800 gives 480.
        backgroundImage.HeightRequest = App.ScreenHeight * 0.6;
	}
}
