/*
 * Shows an app settings menu with a sub-menu that starts hidden off-screen to the right. Tapping
 * an item hands it to the bound view model, and "My Account" then slides the sub-menu in. Back and
 * hide taps slide it out again, and hide also raises HideAppMenuTapped.
 */
using Microsoft.Maui.Controls;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class AppSettingsMenu : ContentView
{
    public AppSettingsMenu()
    {
        InitializeComponent();

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            var statusBarHeight = DependencyProvider.Instance.GetInstance<IPlatformUtilities>()
                .GetStatusBarHeight();
            // If status bar height is 0, use a reasonable default
            if (statusBarHeight == 0)
            {
                // A zero height falls back by screen size, so a height of 812 gives 44 and 667
                // gives 20.
                statusBarHeight = App.ScreenHeight > 700 ? 44 : 20;
            }
            menuLayout.Padding = new Thickness(0, statusBarHeight, 0, 0);
        }

        // Starting one screen width to the right hides the sub-menu, and the slides move it
        // between this offset and 0.
        appSubMenu.TranslationX = App.ScreenWidth;
    }

    private async void OnAppMenuItemSelected(object sender, TappedEventArgs e)
    {
        if (BindingContext is BaseViewModel viewModel && e.Parameter is SettingsMenu menuItem)
        {
            // Taps are ignored unless the binding context is a BaseViewModel and the tap parameter
            // is a SettingsMenu.
            await viewModel.OnAppMenuItemSelected(menuItem);

            if (menuItem.Title == "My Account")
                _ = appSubMenu.TranslateTo(0, 0, 250, Easing.Linear);
        }
    }

    private void OnBackToMainMenuTapped(object sender, EventArgs e)
    {
        _ = appSubMenu.TranslateTo(App.ScreenWidth, 0, 250, Easing.Linear);
    }

    public event EventHandler? HideAppMenuTapped;

    private void OnHideAppMenuTapped(object sender, EventArgs e)
    {
        _ = appSubMenu.TranslateTo(App.ScreenWidth, 0, 250, Easing.Linear);
        // Listeners are notified right away, without waiting for the slide-out to finish.
        HideAppMenuTapped?.Invoke(sender, e);
    }
}
