/*
 * Code-behind for a login settings screen that connects keyboard return keys and control events to
 * a LoginSettingsViewModel. Return on the old password field moves focus to the new password
 * entry. Return on the confirm field runs the change-password command. After InitializeControls
 * runs, a non-blank old-password error sends focus back to that field, and editing the field
 * clears the error.
 */
using Microsoft.Maui.Controls;
using PelveTra.Controls;
using PelveTra.ViewModels;
using System.ComponentModel;

namespace PelveTra.Views;

public partial class LoginSettingsView : LoggedInBaseView
{
    /// <summary>
    /// Falls back to a new view model when BindingContext is not a LoginSettingsViewModel.
    /// </summary>
    LoginSettingsViewModel LoginSettingsVM => BindingContext as LoginSettingsViewModel ?? new LoginSettingsViewModel();

    public LoginSettingsView()
    {
        InitializeComponent();

        //Set focus to new password field once return is tapped from old password field
        entryOldPassword.KeypadReturnKeyTapped += (sender, e) =>
        {
            newPasswordLayout.NewPasswordEntry.TextEntry.Focus();
        };

        //Change password once return is tapped from confirm password field
        newPasswordLayout.ConfirmPasswordReturnKeyTapped += (sender, e) =>
        {
            LoginSettingsVM.ChangePasswordCommand.Execute(null);
        };
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        CurrentViewModel.PropertyChanged += OnPropertyChanged;
    }

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Text changes reset the error to empty, which the whitespace check ignores, so focus
        // moves only when a real error is set.
        if (e.PropertyName == nameof(LoginSettingsVM.OldPasswordError) && !string.IsNullOrWhiteSpace(LoginSettingsVM.OldPasswordError))
        {
            entryOldPassword.TextEntry.Focus();
        }
    }

    private async void OnBiometricsSwitchToggled(object sender, ToggledEventArgs e)
    {
        await LoginSettingsVM.OnBiometricsSwitchToggled();
    }

    private void OnOldPasswordEntryTextChanged(object? sender, TextChangedEventArgs e)
    {
        LoginSettingsVM.OldPasswordError = string.Empty;
        LoginSettingsVM.AccessbilityPasswordText = "Change password";
    }
}
