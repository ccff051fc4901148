/*
 * Loads the card's XAML layout and then picks a platform-specific share icon.
 */
namespace PelveTra.Views;

public partial class ContactAgentCard : ContentView
{
    public ContactAgentCard()
    {
        InitializeComponent();
        // Every non-Android platform gets the iOS image.
        shareContact.IconSource = DeviceInfo.Platform == DevicePlatform.Android ? "share_icon_green_android.png" : "share_icon_green_ios.png";
    }
}
