/*
 * Checks a username and e-mail address, then starts the one-time-code step for a password reset.
 * The command validates both fields locally and updates the field errors and the accessibility
 * text. It then checks the network and calls StartMFA from the base class. Once the code is
 * accepted, the OnPasscodeValidated override opens the reset page with the trimmed username, the
 * e-mail and that code. Navigator.IsBusy blocks repeat taps while the request runs.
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
    /// Verifies the user (username, e-mail and a one-time code) and opens the reset-password page
    /// with them.
    /// </summary>
    public class ForgotPasswordViewModel : UserAccountBaseViewModel
    {
        #region Private Members
        /// <summary>
        /// This is the default accessibility text for the button; a failed validation replaces it
        /// with the first error message.
        /// </summary>
        private string accessibilityValidateCode = "Validate and send code";
        private string email;
        private string emailError;
        private string userNameError;
        private string username;
        #endregion Private Members

        #region Properties
        public string AccessibilityValidateCode { get => accessibilityValidateCode; set { accessibilityValidateCode = value; OnPropertyChanged(nameof(AccessibilityValidateCode)); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string UserNameError { get => userNameError; set { userNameError = value; OnPropertyChanged(nameof(UserNameError)); } }
        public string Username { get => username; set { username = value; OnPropertyChanged(nameof(Username)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ForgotPasswordView;
            AnalyticsService.LogScreenToGoogleAnalytics("Forgot Password");
        }

        /// <summary>
        /// The code was accepted: the new password is set on the reset page, which sends the same
        /// code as the reset's verification code.
        /// </summary>
        protected override async Task OnPasscodeValidated(string passcode, string result)
        {
            // The values are trimmed the same way as when they were passed to StartMFA, so the
            // reset page receives exactly what was verified.
            await Navigator.NavigateTo(PageName.ResetPasswordView, Username.Trim(), Email.Trim(), passcode);
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand validateAndSendCodeCommand;
        public ICommand ValidateAndSendCodeCommand => validateAndSendCodeCommand ??= new Command(async () => await ExecuteValidateAndSendCodeCommand());

        private async Task ExecuteValidateAndSendCodeCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            UserNameError = string.IsNullOrWhiteSpace(Username) ? "Please enter your username" : string.Empty;
            // Empty and badly formed addresses get different messages; a blank value never reaches
            // IsEmailAddress.
            EmailError = string.IsNullOrWhiteSpace(Email) ? "Please enter your Email ID"
                         : IsEmailAddress(Email) ? string.Empty : "Please enter a valid Email ID";
            if (!string.IsNullOrWhiteSpace(UserNameError) || !string.IsNullOrWhiteSpace(EmailError))
            {
                // When both fields fail, the username error takes priority for the screen-reader
                // text.
                AccessibilityValidateCode = string.IsNullOrWhiteSpace(UserNameError) ? EmailError : UserNameError;
                return;
            }

            if (!IsNetworkAvailable(true))
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                // A false result only raises DisplayError, and no ErrorMessage is set here;
                // exceptions are logged, and finally clears the busy flags.
                if (!await StartMFA(ServiceType.ForgotPassword, Username.Trim(), Email.Trim()))
                {
                    DisplayError = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        private ICommand cancelCommand;
        /// <summary>
        /// Cancel returns to the previous page through NavigateBackWhenIdle.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new Command(async () => await NavigateBackWhenIdle());
        #endregion Commands
    }
}
