/*
 * Sets a new password for an account that has passed the forgot-password code check. Init stores
 * the username, e-mail and verification code from its arguments. The reset command checks the two
 * password fields on the device, then sends all five values in one ResetPasswordRequest. On
 * success an alert is shown, and closing it (like Cancel) clears both fields and goes to the login
 * page. Navigator.IsBusy is held for the whole request, so repeated taps are ignored.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Sets a new password after the forgot-password code check. Args: username, e-mail and the
    /// verification code. Cancel, and closing the success alert, return to the login page.
    /// </summary>
    public class ResetPasswordViewModel : UserAccountBaseViewModel
    {
        #region Private Members
        /// <summary>
        /// Set only by Init and sent unchanged in the reset request; they are not shown on the
        /// page.
        /// </summary>
        private string username;
        private string email;
        private string verificationCode;
        #endregion Private Members

        #region Overridable Methods
        public override void Init(params object[] args)
        {
            base.Init(args);
            // With fewer than three arguments none of the three fields is assigned, so they keep
            // their earlier values, which are null on a new instance.
            if (args.HasValidItem() && args.Length >= 3)
            {
                // The null-conditional turns a null argument into a null field instead of
                // throwing.
                username = args[0]?.ToString();
                email = args[1]?.ToString();
                verificationCode = args[2]?.ToString();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ResetPasswordView;
            AnalyticsService.LogScreenToGoogleAnalytics("Reset Password");
        }

        /// <summary>
        /// Cancel ("CANCEL") and the success alert's close both go back to the login page.
        /// </summary>
        protected override async void ExecuteCloseAlertPopupCommand()
        {
            base.ExecuteCloseAlertPopupCommand();
            // Both password fields are cleared before the page is left, whether the alert came
            // from Cancel or from a successful reset.
            NewPassword = ConfirmPassword = string.Empty;
            await Navigator.NavigateTo(PageName.LoginView);
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand resetPasswordCommand;
        public ICommand ResetPasswordCommand => resetPasswordCommand ??= new Command(async () => await ExecuteResetPasswordCommand());

        private async Task ExecuteResetPasswordCommand()
        {
            // IsBusy stays set for the whole server call below, so a second tap during it returns
            // at once.
            if (Navigator.IsBusy)
            {
                return;
            }

            // Both empty checks run before the return, so both field errors can show together.
            NewPasswordError = ConfirmPasswordError = string.Empty;
            if (string.IsNullOrWhiteSpace(NewPassword))
            {
                NewPasswordError = "Please enter a password";
            }
            if (string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                ConfirmPasswordError = "Please enter the password as above";
            }
            if (!string.IsNullOrWhiteSpace(NewPasswordError) || !string.IsNullOrWhiteSpace(ConfirmPasswordError))
            {
                return;
            }

            // Runs before the check below reads criteriaCount. With "Abc1" the length test (4 < 8)
            // fails whatever the count is.
            PasswordCriteriaLookup();
            if (NewPassword.Length < 8 || criteriaCount < 3)
            {
                NewPasswordError = "Password requirements not met!";
                return;
            }
            // The match is checked only after the requirements pass, so a weak password shows only
            // the requirement error.
            if (NewPassword != ConfirmPassword)
            {
                ConfirmPasswordError = "Password fields do not match!";
                return;
            }

            if (!IsNetworkAvailable(true))
            {
                return;
            }

            // Both flags are cleared in finally, so the busy guard is released after success,
            // failure or an exception.
            Navigator.IsBusy = IsLoading = true;
            try
            {
                var response = await CredentialsHandler.ResetPassword(new ResetPasswordRequest
                {
                    Username = username,
                    Email = email,
                    Password = NewPassword,
                    VerificationCode = verificationCode,
                    UserType = "customer"
                });

                // A null response still shows the error popup, with a null ErrorMessage.
                if (response == null || !response.IsSuccess)
                {
                    ErrorMessage = response?.ErrorMessage;
                    DisplayError = true;
                    return;
                }

                AnalyticsService.LogEventsToGoogleAnalytics("Reset Password", "Reset Password", "Reset Password - Success");
                DisplayAlertPopup("tick_large.png", "Password Reset", "Your password has been reset. Please login with your new password.", true);
            }
            catch (Exception ex)
            {
                // An exception is only logged and no error is shown.
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion Commands
    }
}
