/*
 * Sends users their username by e-mail after checking their last name and e-mail address. The
 * Email setter keeps IsValidEmail current as the user types, and the command reads that flag
 * rather than checking the address again. After local checks and a network check,
 * CredentialsHandler.ResetUsername does the work. Success shows a confirmation alert, and the
 * overridden alert-close command then goes to the login page. Navigator.IsBusy guards against
 * repeat submits.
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
    /// E-mails users their username after checking their last name and e-mail address; closing
    /// the confirmation returns to the login page.
    /// </summary>
    public class ForgotUsernameViewModel : BaseViewModel
    {
        #region Private Members
        private string accessibilityForgotUsername = "validate and send code";
        private string email;
        private string emailError;
        private string lastName;
        private string lastNameError;
        #endregion Private Members

        #region Properties
        public string AccessibilityForgotUsername { get => accessibilityForgotUsername; set { accessibilityForgotUsername = value; OnPropertyChanged(nameof(AccessibilityForgotUsername)); } }
        /// <summary>
        /// Setting it checks the address format, shown as the entry's tick.
        /// </summary>
        public string Email
        {
            get => email;
            set
            {
                email = value;
                OnPropertyChanged(nameof(Email));
                // The format check runs on every change, so IsValidEmail is always current when
                // the command reads it.
                IsEmailAvailableForRegistration = IsValidEmail = IsEmailAddress(value);
            }
        }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string LastName { get => lastName; set { lastName = value; OnPropertyChanged(nameof(LastName)); } }
        public string LastNameError { get => lastNameError; set { lastNameError = value; OnPropertyChanged(nameof(LastNameError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ForgotUsernameView;
            AnalyticsService.LogScreenToGoogleAnalytics("Forgot Username");
        }

        /// <summary>
        /// The confirmation was read: back to the login page.
        /// </summary>
        protected override async void ExecuteCloseAlertPopupCommand()
        {
            base.ExecuteCloseAlertPopupCommand();
            await Navigator.NavigateTo(PageName.LoginView);
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand validateAndSendEmailCommand;
        public ICommand ValidateAndSendEmailCommand => validateAndSendEmailCommand ??= new Command(async () => await ExecuteValidateAndSendEmailCommand());

        private async Task ExecuteValidateAndSendEmailCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            // A blank address gets "enter" wording; otherwise the IsValidEmail flag from the
            // setter decides between no error and "valid" wording.
            EmailError = string.IsNullOrWhiteSpace(Email) ? "Please enter your Email ID" : IsValidEmail ? string.Empty : "Please enter a valid Email ID";
            LastNameError = string.IsNullOrWhiteSpace(LastName) ? "Please enter your Last Name" : string.Empty;
            if (!string.IsNullOrWhiteSpace(EmailError) || !string.IsNullOrWhiteSpace(LastNameError))
            {
                // If both fields fail, the e-mail error is the one read out for accessibility.
                AccessibilityForgotUsername = string.IsNullOrWhiteSpace(EmailError) ? LastNameError : EmailError;
                return;
            }

            if (!IsNetworkAvailable(true))
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                // Both inputs are trimmed, so stray spaces around the last name or address are not
                // sent.
                var response = await CredentialsHandler.ResetUsername(ServiceType.ForgotUsername, LastName.Trim(), Email.Trim());
                if (response == null || !response.IsSuccess)
                {
                    // On a null response the message is null, and only the flag to show the error
                    // is raised.
                    ErrorMessage = response?.ErrorMessage;
                    DisplayError = true;
                    return;
                }

                AnalyticsService.LogEventsToGoogleAnalytics("Forgot Username", "Forgot Username", "Forgot Username - Success");
                // Success is logged to analytics before the confirmation appears; closing that
                // popup triggers the override above.
                DisplayAlertPopup("tick_large.png", "Username Sent", "We have sent your username to your email address.", true);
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
        public ICommand CancelCommand => cancelCommand ??= new Command(async () => await NavigateBackWhenIdle());
        #endregion Commands
    }
}
