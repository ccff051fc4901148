/*
 * Backs the security and login screen, where the signed-in user can change their password or
 * delete their account. Init sets the header and loads the biometric settings.
 * ChangePasswordCommand checks the three password fields locally, looks up the user's email and
 * sends the change request. DeleteAccountCommand only raises a confirmation warning, and its
 * Continue override calls the delete service. Either success shows an alert popup, and closing
 * that alert logs the user out. Navigator.IsBusy is the shared guard across these handlers, so a
 * tap made while another handler is running is ignored.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;
using Command = Microsoft.Maui.Controls.Command;

namespace PelveTra.ViewModels
{
    public class LoginSettingsViewModel : UserAccountBaseViewModel
    {
        #region Properties

        /// <summary>
        /// Confirmation text shown by DeleteAccountCommand before anything is deleted.
        /// </summary>
        private const string DELETE_ACCOUNT_CONFIRMATION_TITLE = "Are You Sure?";
        private const string DELETE_ACCOUNT_CONFIRMATION_MESSAGE = "Deleting your account will not impact your policies, however you will no longer have convenient access to your policy details online.";

        /// <summary>
        /// Shown only after the delete service reports a true Status.
        /// </summary>
        private const string DELETE_ACCOUNT_SUCCESS_TITLE = "Account Deleted";
        private const string DELETE_ACCOUNT_SUCCESS_MESSAGE = "Your account has been successfully deleted and you will now be logged out. Your policy has not been impacted.";

        private string oldPassword;
        public string OldPassword
        {
            // The getter normalises the stored raw value: null or whitespace gives an empty
            // string, and "  abc " gives "abc". The trimmed form is what is validated and sent as
            // CurrentPassword.
            get => string.IsNullOrWhiteSpace(oldPassword) ? string.Empty : oldPassword.Trim();
            set
            {
                oldPassword = value;
                OnPropertyChanged(nameof(OldPassword));
            }
        }

        private string oldPasswordError;
        public string OldPasswordError
        {
            get => oldPasswordError;
            set
            {
                oldPasswordError = value;
                OnPropertyChanged(nameof(OldPasswordError));
            }
        }

        private string accessbilityPasswordText;
        /// <summary>
        /// Holds the latest validation or service message for screen readers. Each failing check
        /// overwrites it, so the last failing check decides what is announced.
        /// </summary>
        public string AccessbilityPasswordText
        {
            get => accessbilityPasswordText;
            set
            {
                accessbilityPasswordText = value;
                OnPropertyChanged(nameof(AccessbilityPasswordText));
            }
        }

        private bool isDeleteAccountConfirmationPopupVisible;

        public bool IsDeleteAccountConfirmationPopupVisible
        {
            get => isDeleteAccountConfirmationPopupVisible;
            set
            {
                isDeleteAccountConfirmationPopupVisible = value;
                OnPropertyChanged(nameof(IsDeleteAccountConfirmationPopupVisible));
            }
        }
        #endregion

        #region Overridable Methods

        public override async void Init(params object[] args)
        {
            base.Init(args);

            PageHeader = "Security & Login";
            AccessbilityPasswordText = "Security & Login";
            // Runs after the header text is set, so the header is in place while the biometric
            // settings are still loading.
            await FillBioMetricsAuthenticationSettings();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PayloadChangePassword;

            AnalyticsService.LogScreenToGoogleAnalytics("Security & Login");
        }
        #endregion

        #region Command

        private ICommand changePasswordCommand;
        public ICommand ChangePasswordCommand => changePasswordCommand ??= new Command(async () => await ExecuteChangePasswordCommand());

        private async Task ExecuteChangePasswordCommand()
        {
            // Returns without doing anything if any handler holds the busy flag, so a double tap
            // cannot send two requests. The finally block releases the flag on every exit path.
            if (Navigator.IsBusy) return;

            AnalyticsService.LogEventsToGoogleAnalytics("Change Password", "Security & Login", "Security & Login - Change Password");
            Navigator.IsBusy = IsLoading = true;

            try
            {
                // Clears errors left over from an earlier attempt before the fields are checked
                // again.
                ConfirmPasswordError = NewPasswordError = string.Empty;
                var hasError = false;

                // All three emptiness checks run before returning, so each empty field gets its
                // own error in a single pass.
                if (string.IsNullOrWhiteSpace(OldPassword))
                {
                    AccessbilityPasswordText = OldPasswordError = "Please enter your old password";
                    hasError = true;
                }

                if (string.IsNullOrWhiteSpace(NewPassword))
                {
                    AccessbilityPasswordText = NewPasswordError = "Please enter a password";
                    hasError = true;
                }

                if (string.IsNullOrWhiteSpace(ConfirmPassword))
                {
                    AccessbilityPasswordText = ConfirmPasswordError = "Please enter the password as above";
                    hasError = true;
                }

                // Example: when all three fields are empty, the confirm message set just above is
                // replaced, so the announcement names both the old and the new password.
                if (string.IsNullOrWhiteSpace(NewPassword) && string.IsNullOrWhiteSpace(OldPassword))
                {
                    AccessbilityPasswordText = "Please enter your old password&Please enter a password";
                }

                if (hasError) return;

                // Example: a 7-character password fails here whatever criteriaCount is. An
                // 8-character one still needs criteriaCount of at least 3.
                if (NewPassword.Length < 8 || criteriaCount < 3)
                {
                    AccessbilityPasswordText = NewPasswordError = "Password requirements not met!";
                    return;
                }

                // Compares the untrimmed values with an ordinal, case-sensitive string comparison.
                if (NewPassword != ConfirmPassword)
                {
                    AccessbilityPasswordText = ConfirmPasswordError = "Password fields do not match!";
                    return;
                }

                // Checked only after local validation, so a user who is offline still sees the
                // field errors.
                if (!IsNetworkAvailable(true)) return;

                var userInfoResult = await AuthenticationHandler.GetUserInfo();
                if (!userInfoResult.IsSuccess || userInfoResult.Result == null || string.IsNullOrWhiteSpace(userInfoResult.Result.Email))
                {
                    // A "Session Timeout" message raises the authentication error instead of
                    // showing the message text.
                    if (userInfoResult.ErrorMessage == "Session Timeout")
                    {
                        DisplayAuthenticationError = true;
                    }
                    else
                    {
                        AccessbilityPasswordText = ErrorMessage = userInfoResult.ErrorMessage;
                        DisplayError = true;
                    }

                    return;
                }

                var changePasswordRequest = new ChangePasswordRequest
                {
                    EmailId = userInfoResult.Result.Email,
                    CurrentPassword = OldPassword,
                    NewPassword = NewPassword
                };

                // For the "demo" user name, a successful response is built locally and no service
                // call is made. The fields are still cleared and the reset time is still recorded.
                var response = BusinessFacade.Instance.UserName.ToLower() == "demo"
                        ? new ServiceResponse<string> { IsSuccess = true, Result = "SUCCESS" }
                          : await CredentialsHandler.ChangePassword(changePasswordRequest);

                // Success needs both IsSuccess and a non-empty Result. A success flag with an
                // empty Result falls into the error branch.
                if (response.IsSuccess && !string.IsNullOrWhiteSpace(response.Result))
                {
                    NewPassword = ConfirmPassword = OldPassword = string.Empty;
                    BusinessFacade.Instance.LastPasswordReset = DateTime.Now.ToString();

                    // ExecuteCloseAlertPopupCommand compares this title to choose its analytics
                    // label. Closing this alert also logs the user out.
                    DisplayAlertPopup("tick_large.png", "Password Changed", "You can use the new password for your next login", true);
                    AnalyticsService.LogEventsToGoogleAnalytics("Change Password", "Change Password", "Change Password - Success");
                    UAEventsLogHandler.LogUAEvent(UAEvent.SuccessfullyChangePassword);
                }
                else
                {
                    AccessbilityPasswordText = ErrorMessage = response.ErrorMessage;
                    DisplayError = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. No error is shown, and the finally block still
                // clears the busy state.
                Logger.LogError(ex, false);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        private ICommand deleteAccountCommand;
        /// <summary>
        /// Only asks for confirmation. The account is deleted in
        /// ExecuteWarningPopupContinueCommand, once the user confirms.
        /// </summary>
        public ICommand DeleteAccountCommand => deleteAccountCommand ??= new Command(() =>
        {
            AnalyticsService.LogEventsToGoogleAnalytics("Delete Account", "Security & Login", "Security & Login - Delete Account");
            DisplayWarningPopup(DELETE_ACCOUNT_CONFIRMATION_TITLE, DELETE_ACCOUNT_CONFIRMATION_MESSAGE, "", "Confirm", "Cancel");
        });

        protected override async void ExecuteWarningPopupContinueCommand()
        {
            if (Navigator.IsBusy) return;

            Navigator.IsBusy = IsLoading = true;
            try
            {
                // The base Continue handling runs before the delete request is sent.
                base.ExecuteWarningPopupContinueCommand();

                var requestResult = await AuthenticationHandler.DeleteUserAccount();
                // A null response, a null Result or a false Status only raises DisplayError. No
                // message is set here.
                if (requestResult == null || requestResult.Result == null || !requestResult.Result.Status)
                {
                    DisplayError = true;
                    return;
                }

                // Closing this alert goes through ExecuteCloseAlertPopupCommand, which logs the
                // user out.
                DisplayAlertPopup("tick_large.png", DELETE_ACCOUNT_SUCCESS_TITLE, DELETE_ACCOUNT_SUCCESS_MESSAGE, true);
                UAEventsLogHandler.LogUAEvent(UAEvent.SuccessfullyClosedUserAccount);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, false);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }

        }

        /// <summary>
        /// Every alert closed on this screen logs out. The label is "Change Password" when
        /// AlertTitle is "Password Changed"; any other title gives "Delete Account Request".
        /// </summary>
        protected override void ExecuteCloseAlertPopupCommand()
        {
            if (Navigator.IsBusy) return;

            Navigator.IsBusy = IsLoading = true;
            try
            {
                string source = AlertTitle == "Password Changed"
                                    ? "Change Password" : "Delete Account Request";
                AnalyticsService.LogEventsToGoogleAnalytics("Alert popup close", "Alert popup", source + " - Success Close");
                // Logout runs before the base close handling.
                Logout(true);

                base.ExecuteCloseAlertPopupCommand();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, false);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion
    }
}
