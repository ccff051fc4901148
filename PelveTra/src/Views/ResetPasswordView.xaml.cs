/*
 * Code-behind for the reset-password page: it sizes the background image, runs the reset command
 * when the confirm-password return key is tapped, and alerts on errors reported by the view model.
 */
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class ResetPasswordView : BaseView
{
    /// <summary>
    /// Each access yields a fresh, unbound instance whenever BindingContext is not a
    /// ResetPasswordViewModel.
    /// </summary>
    ResetPasswordViewModel ResetPasswordVM => BindingContext as ResetPasswordViewModel ?? new ResetPasswordViewModel();

    public ResetPasswordView()
    {
        InitializeComponent();

        backgroundImage.HeightRequest = App.ScreenHeight * .6;

        newPasswordLayout.ConfirmPasswordReturnKeyTapped += (sender, args) =>
        {
            ResetPasswordVM.ResetPasswordCommand.Execute(null);
        };
    }

    public override void InitializeControls()
    {
        base.InitializeControls();

        CurrentViewModel.PropertyChanged += OnPropertyChanged;
    }

    private void OnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "DisplayError")
        {
            if (ResetPasswordVM.DisplayError)
            {
                ShowAlert("Reset Password Failed!", ResetPasswordVM.ErrorMessage, "Ok");
                // Clearing the flag lets a later error set it true again, and the true check above
                // keeps this reset from showing another alert.
                ResetPasswordVM.DisplayError = false;
            }
        }
    }
}
