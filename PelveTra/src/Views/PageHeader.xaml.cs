/*
 * Header view that, on iOS, pads its grid's top edge by the status bar height, and passes taps
 * from its right-navigation handler on to PageRightNavigationTapped subscribers.
 */
using PelveTra.Utilities;

namespace PelveTra.Views;

public partial class PageHeader : ContentView
{
    public PageHeader()
    {
        InitializeComponent();

        // iOS-specific status bar padding
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            int statusBarHeight = DependencyProvider.Instance.GetInstance<IPlatformUtilities>().GetStatusBarHeight();
            if (statusBarHeight == 0)
            {
                // A reported height of zero falls back by screen height: for example, 800 gives 44
                // and 667 gives 20.
                statusBarHeight = App.ScreenHeight > 700 ? 44 : 20;
            }
            pageHeaderGrid.Padding = new Thickness(0, statusBarHeight, 0, 0);
        }
    }

    public event EventHandler PageRightNavigationTapped;

    private void OnRightNavigationTapped(object sender, TappedEventArgs e)
    {
        // With no subscribers, the tap is silently ignored.
        PageRightNavigationTapped?.Invoke(sender, e);
    }
}
