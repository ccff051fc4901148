/*
 * Links two password fields so return on the first focuses the second, and return on the second is
 * re-raised as ConfirmPasswordReturnKeyTapped. Text edits update the bound view model, and focus
 * on the first field slides the criteria panel in or out.
 */
using PelveTra.Controls;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class CreateNewPasswordLayout : ContentView
{
    public event EventHandler ConfirmPasswordReturnKeyTapped;
    public CustomEntry NewPasswordEntry => entryNew;
    /// <summary>
    /// When BindingContext is not a UserAccountBaseViewModel, each access builds a new instance, so
    /// calls and assignments through it are not kept.
    /// </summary>
    private UserAccountBaseViewModel UserAccountBaseVM => BindingContext as UserAccountBaseViewModel ?? new UserAccountBaseViewModel();

    public CreateNewPasswordLayout()
    {
        InitializeComponent();
        entryNew.KeypadReturnKeyTapped += (sender, e) => entryConfirm.TextEntry.Focus();
        entryConfirm.KeypadReturnKeyTapped += (sender, e) => ConfirmPasswordReturnKeyTapped?.Invoke(sender, e);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Removing before adding keeps one subscription however often the binding context changes.
        PropertyChanged -= OnPropertyChanged;
        PropertyChanged += OnPropertyChanged;
    }

    private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Runs on this view's own PropertyChanged; a non-blank error moves focus back to its
        // field, with the new-password error checked first.
        if (e.PropertyName == nameof(UserAccountBaseViewModel.NewPasswordError) &&
            !string.IsNullOrWhiteSpace(UserAccountBaseVM.NewPasswordError))
            entryNew.TextEntry.Focus();
        else if (e.PropertyName == nameof(UserAccountBaseViewModel.ConfirmPasswordError) &&
                 !string.IsNullOrWhiteSpace(UserAccountBaseVM.ConfirmPasswordError))
            entryConfirm.TextEntry.Focus();
    }

    private void OnNewPasswordEntryTextChanged(object sender, TextChangedEventArgs e)
    {
        UserAccountBaseVM.PasswordCriteriaLookup();
    }

    private void OnConfirmPasswordTextChanged(object sender, TextChangedEventArgs e)
    {
        // Any edit of the confirm text clears both error messages at once.
        UserAccountBaseVM.NewPasswordError = UserAccountBaseVM.ConfirmPasswordError = string.Empty;
    }

    private async void OnNewPasswordEntryFocused(object sender, FocusEventArgs e)
    {
        if (BindingContext is ResetPasswordViewModel) await Task.Delay(100);
        passwordCriteriaLayout.Opacity = 0.2;
        passwordCriteriaLayout.TranslationY = -40;
        passwordCriteriaLayout.IsVisible = true;
        // Not awaited, so the fade runs alongside the 200 ms slide from -40 to 0.
        passwordCriteriaLayout.FadeTo(1);
        await passwordCriteriaLayout.TranslateTo(0, 0, 200);
    }

    private async void OnNewPasswordEntryUnfocused(object sender, FocusEventArgs e)
    {
        passwordCriteriaLayout.FadeTo(0.2);
        await passwordCriteriaLayout.TranslateTo(0, -40, 200);
        // Hidden only after the slide back up finishes.
        passwordCriteriaLayout.IsVisible = false;
    }
}
