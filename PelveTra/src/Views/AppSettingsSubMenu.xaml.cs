using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class AppSettingsSubMenu : ContentView
{
    // Constructor
    public AppSettingsSubMenu()
    {
        // Must run first, since it wires the header tap and list selection handlers declared in
        // XAML.
        InitializeComponent(); // Initialize component
    }

    // Event handler triggered when an item is selected in the app sub-menu
    async void OnAppSubMenuItemSelected(object sender, TappedEventArgs e)
    {
        // Get the current view model
        if (BindingContext is BaseViewModel viewModel)
        {
            // Get the selected item (as SettingsMenu model)
            if (e.Parameter is SettingsMenu appMenuItemModel)
            {
                // Trigger the selected item action in the view model.
                await viewModel.OnAppMenuItemSelected(appMenuItemModel);
            }
        }
    }


    /// <summary>
    /// Raised when the header row is tapped, for the hosting view to switch back to the main menu.
    /// </summary>
    public event EventHandler BackToMainMenuTapped;

    void OnBackToMainMenuTapped(object sender, EventArgs e)
    {
        // Forwards the tap's original sender and args, so subscribers see the header grid as
        // sender. With no subscriber, tapping the header does nothing.
        BackToMainMenuTapped?.Invoke(sender, e);
    }
}
