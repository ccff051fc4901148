/*
 * Wires the forgot-password entries to their view model: pressing return in the username entry
 * moves focus to email, and pressing it in email runs the validate-and-send command. When the view
 * model reports an error, focus returns to that entry, and typing into an entry clears its error.
 */
using PelveTra.ViewModels;
using PelveTra.Controls;

namespace PelveTra.Views;

public partial class ForgotPasswordView : BaseView
{
    /// <summary>
    /// If the binding context is not a ForgotPasswordViewModel, each access returns a new empty
    /// instance, so values written through it are not kept.
    /// </summary>
    private ForgotPasswordViewModel ForgotPasswordVM => BindingContext as ForgotPasswordViewModel ?? new();

    public ForgotPasswordView()
    {
        InitializeComponent();

        backgroundImage.HeightRequest = App.ScreenHeight * 0.6;
        entryUsername.KeypadReturnKeyTapped += (sender, e) => entryEmail.TextEntry.Focus();
        entryEmail.KeypadReturnKeyTapped += (sender, e) =>
        {
            ForgotPasswordVM.ValidateAndSendCodeCommand.Execute(null);
        };
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        CurrentViewModel.PropertyChanged += OnPropertyChanged;
    }

    private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Focus moves only when the error holds non-blank text, so clearing an error while the
        // user types does not pull focus.
        if (e.PropertyName == nameof(ForgotPasswordVM.UserNameError) && !String.IsNullOrWhiteSpace(ForgotPasswordVM.UserNameError))
            entryUsername.TextEntry.Focus();
        if (e.PropertyName == nameof(ForgotPasswordVM.EmailError) && !String.IsNullOrWhiteSpace(ForgotPasswordVM.EmailError))
            entryEmail.TextEntry.Focus();
    }

    private void OnUsernameTextChanged(object? sender, TextChangedEventArgs e)
    {
        ForgotPasswordVM.AccessibilitySendAgain = "Validate and send code";
        ForgotPasswordVM.UserNameError = string.Empty;
    }

    private void OnEmailTextChanged(object? sender, TextChangedEventArgs e)
    {
        ForgotPasswordVM.AccessibilitySendAgain = "Validate and send code";
        ForgotPasswordVM.EmailError = string.Empty;
    }
}
