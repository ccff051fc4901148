/*
 * Runs the sign-in screen from the remembered username through to routing into the app. A typed
 * login and a fingerprint scan both reach AuthenticateUser, the scan with a stored refresh token
 * instead of a password. A credential login then waits for the passcode step from the base class,
 * which calls OnPasscodeValidated and then CompleteLogin. A fingerprint login, or the demo user,
 * goes to CompleteLogin directly. CompleteLogin either opens the contact confirmation popup, whose
 * commands finish the routing, or calls ContinueLoginRouting itself. Navigator.IsBusy is the
 * shared gate: each command returns at once while it is set, and the service calls set it while
 * they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Login page: username and password (then a one-time passcode) or fingerprint login,
    /// remember me, the contact confirmation popup, and the routing into the app.
    /// </summary>
    public class LoginViewModel : UserAccountBaseViewModel
    {
        #region Constants
        /// <summary>
        /// Configuration key for the remembered username; an empty stored value means Remember me
        /// was off.
        /// </summary>
        private const string REMEMBER_ME = "REMEMBER_ME";
        /// <summary>
        /// Configuration key written with the local time, as culture-formatted text, each time a
        /// passcode is accepted.
        /// </summary>
        private const string LAST_MFA_DATE = "LAST_MFA_DATE";
        private const string USERNAME_REQUIRED = "Please enter your username";
        private const string PASSWORD_REQUIRED = "Please enter your password";
        private const string INVALID_CREDENTIALS = "Invalid username or password. Please try again.";
        private const string INVALID_EMAIL = "Please enter a valid Email ID";
        private const string INVALID_MOBILE = "Please enter a valid Mobile Number";
        /// <summary>
        /// Image names that RememberMeImageSource switches between in SetRememberMe.
        /// </summary>
        private const string CHECKBOX_CHECKED = "checkbox_checked.png";
        private const string CHECKBOX_UNCHECKED = "checkbox_unchecked.png";
        #endregion Constants

        #region Private Members
        private string username;
        private string userNameError;
        private string password;
        private string passwordError;
        private string invalidCredsError;
        /// <summary>
        /// Starts as "Login" and then holds the last validation or sign-in message. The reset at
        /// the start of a login does not include it, so it keeps its old text until a new message
        /// replaces it.
        /// </summary>
        private string accessbilityCredsError = "Login";
        private bool isRememberMe;
        /// <summary>
        /// Matches isRememberMe, which starts false, until Init calls SetRememberMe.
        /// </summary>
        private string rememberMeImageSource = CHECKBOX_UNCHECKED;
        private string rememberMeAccessibilityText;
        private bool isContactVerificationPopupVisible;
        /// <summary>
        /// True shows the entry fields; false shows the saved layout after an edit.
        /// </summary>
        private bool isContactVerificationEntryLayoutVisible = true;
        private string emailId;
        private string emailError;
        private string mobileNumber;
        private string mobileError;
        /// <summary>
        /// Reset to "Confirm" each time the popup opens.
        /// </summary>
        private string contactVerificationButtonText = "Confirm";
        /// <summary>
        /// Token of the sign-in in progress. AuthenticateUser sets it, OnPasscodeValidated reads
        /// its refresh token, and a cancelled passcode clears it.
        /// </summary>
        private AuthToken authToken;
        /// <summary>
        /// Email and mobile as shown when the popup opened, with the mobile in phone format.
        /// VerifyContactsCommand compares the edited fields with these to find changes.
        /// </summary>
        private string confirmedEmail;
        private string confirmedMobile;
        /// <summary>
        /// False until the first OnAppearing completes; it keeps the first appearance from starting
        /// a fingerprint scan.
        /// </summary>
        private bool hasAppeared;
        #endregion Private Members

        #region Properties

        #region Credentials
        public string Username { get => username; set { username = value; OnPropertyChanged(nameof(Username)); } }
        public string UserNameError { get => userNameError; set { userNameError = value; OnPropertyChanged(nameof(UserNameError)); } }
        public string Password { get => password; set { password = value; OnPropertyChanged(nameof(Password)); } }
        public string PasswordError { get => passwordError; set { passwordError = value; OnPropertyChanged(nameof(PasswordError)); } }
        public string InvalidCredsError { get => invalidCredsError; set { invalidCredsError = value; OnPropertyChanged(nameof(InvalidCredsError)); } }
        public string AccessbilityCredsError { get => accessbilityCredsError; set { accessbilityCredsError = value; OnPropertyChanged(nameof(AccessbilityCredsError)); } }
        public string RememberMeImageSource { get => rememberMeImageSource; set { rememberMeImageSource = value; OnPropertyChanged(nameof(RememberMeImageSource)); } }
        public string RememberMeAccessibilityText { get => rememberMeAccessibilityText; set { rememberMeAccessibilityText = value; OnPropertyChanged(nameof(RememberMeAccessibilityText)); } }
        #endregion Credentials

        #region Contact Verification
        public bool IsContactVerificationPopupVisible { get => isContactVerificationPopupVisible; set { isContactVerificationPopupVisible = value; OnPropertyChanged(nameof(IsContactVerificationPopupVisible)); } }
        /// <summary>
        /// The entry layout of the popup; false shows the "update saved" layout.
        /// </summary>
        public bool IsContactVerificationEntryLayoutVisible { get => isContactVerificationEntryLayoutVisible; set { isContactVerificationEntryLayoutVisible = value; OnPropertyChanged(nameof(IsContactVerificationEntryLayoutVisible)); } }
        public string EmailId { get => emailId; set { emailId = value; OnPropertyChanged(nameof(EmailId)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string MobileNumber { get => mobileNumber; set { mobileNumber = value; OnPropertyChanged(nameof(MobileNumber)); } }
        public string MobileError { get => mobileError; set { mobileError = value; OnPropertyChanged(nameof(MobileError)); } }
        public string ContactVerificationButtonText { get => contactVerificationButtonText; set { contactVerificationButtonText = value; OnPropertyChanged(nameof(ContactVerificationButtonText)); } }
        #endregion Contact Verification

        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Fills the remembered username and shows the maintenance alert while one is set.
        /// </summary>
        public override async void Init(params object[] args)
        {
            // Init is async void, so any exception must be caught here; otherwise nothing would
            // observe it.
            try
            {
                base.Init(args);

                // A missing, empty or whitespace value leaves Remember me unchecked, and that
                // value still goes into the username field.
                var rememberedUsername = ConfigurationHandler.GetConfigurationItemValue(REMEMBER_ME);
                SetRememberMe(!string.IsNullOrWhiteSpace(rememberedUsername));
                Username = rememberedUsername;

                // Fetched after the username is filled, so a failing alert call is logged and
                // leaves the field already set.
                var maintenanceAlert = await ConfigurationHandler.GetAppMaintenanceAlert();
                if (!string.IsNullOrWhiteSpace(maintenanceAlert))
                {
                    DisplayAlertPopup("warning_orange.png", "Scheduled Maintenance", maintenanceAlert, false);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Coming back to this page (a session timeout, not a logout) offers fingerprint login
        /// again; the first appearance is handled by the launch screen.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.LoginView;
            AnalyticsService.LogScreenToGoogleAnalytics("Login");

            // The password is cleared on every appearance, including a return after a timeout.
            Password = string.Empty;
            // The flag is read and reset at once, so it affects only this appearance. A later
            // return without a logout offers the scan again.
            var isFromLogout = BusinessFacade.Instance.IsNavigationFromLogout;
            BusinessFacade.Instance.IsNavigationFromLogout = false;
            // Both conditions must hold: this is not the first appearance, and the page was not
            // reached by logging out.
            if (hasAppeared && !isFromLogout)
            {
                // The page appears while the navigation back to it still runs (busy); the scan
                // waits until that has finished.
                await Task.Yield();
                await CheckBiometricsAuthentication();
            }
            hasAppeared = true;
        }
        #endregion Overridable Methods

        #region Login Methods
        /// <summary>
        /// Keeps the flag, the image and the spoken text in step. The configuration is written only
        /// after a successful credential login, not here.
        /// </summary>
        private void SetRememberMe(bool isChecked)
        {
            isRememberMe = isChecked;
            RememberMeImageSource = isChecked ? CHECKBOX_CHECKED : CHECKBOX_UNCHECKED;
            RememberMeAccessibilityText = isChecked ? "Remember Username checked" : "Remember Username unchecked";
        }

        private async Task ExecuteLoginCommand()
        {
            // Blocks a second tap while a login or navigation is running.
            if (Navigator.IsBusy)
            {
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Login", "Login Screen", "Login - Login Button");
            // Clears the visible errors from the last attempt before validating again.
            UserNameError = PasswordError = InvalidCredsError = string.Empty;

            // Both empty fields are reported together.
            if (string.IsNullOrWhiteSpace(Username))
            {
                // When both fields are empty, both errors show. AccessbilityCredsError ends with
                // the password message because it is assigned second.
                AccessbilityCredsError = UserNameError = USERNAME_REQUIRED;
            }
            if (string.IsNullOrWhiteSpace(Password))
            {
                AccessbilityCredsError = PasswordError = PASSWORD_REQUIRED;
            }
            if (!string.IsNullOrWhiteSpace(UserNameError) || !string.IsNullOrWhiteSpace(PasswordError))
            {
                return;
            }

            // Stops without calling the server when no network is reported.
            if (!IsNetworkAvailable(true))
            {
                return;
            }

            // The username is trimmed and the password is sent as typed. The null refresh token
            // marks this as a credential login.
            await AuthenticateUser(Username.Trim(), Password, null);
        }

        /// <summary>
        /// Signs in with the credentials, or with the stored refresh token after a fingerprint
        /// scan. A credential login continues with the one-time passcode (the demo user skips it);
        /// a fingerprint login goes straight on.
        /// </summary>
        private async Task AuthenticateUser(string user, string pwd, string refreshToken)
        {
            // Null or whitespace means a credential login; anything else means a fingerprint
            // login.
            var isCredentialLogin = string.IsNullOrWhiteSpace(refreshToken);
            // Both flags are cleared in the finally block on every return path, including the
            // early returns and the exception path.
            Navigator.IsBusy = IsLoading = true;
            try
            {
                var response = await AuthenticationHandler.Authenticate(user, pwd, refreshToken);
                // A credential failure shows the inline message, falling back to
                // INVALID_CREDENTIALS when the server sends none. A fingerprint failure shows the
                // error popup with whatever message came back, possibly null.
                if (response == null || !response.IsSuccess || response.Result == null)
                {
                    if (isCredentialLogin)
                    {
                        AccessbilityCredsError = InvalidCredsError = string.IsNullOrWhiteSpace(response?.ErrorMessage) ? INVALID_CREDENTIALS : response.ErrorMessage;
                    }
                    else
                    {
                        ErrorMessage = response?.ErrorMessage;
                        DisplayError = true;
                    }
                    return;
                }

                // Kept both in the field, for OnPasscodeValidated, and in the facade.
                authToken = response.Result;
                BusinessFacade.Instance.AuthenticationToken = authToken;
                var tokenInfo = AuthenticationHandler.ExtractInfoFromIdToken(authToken.IdToken);
                // Prefers the name in the id token. Otherwise it uses the given user, and when
                // that is null too, as after a scan with an empty username field, it keeps the
                // facade's current name.
                BusinessFacade.Instance.UserName = string.IsNullOrWhiteSpace(tokenInfo?.UserName) ? (user ?? BusinessFacade.Instance.UserName) : tokenInfo.UserName;

                if (isCredentialLogin)
                {
                    // Remember me is saved only after a successful credential login. When
                    // unchecked, the empty string erases any remembered name.
                    ConfigurationHandler.SaveConfigurationItem(REMEMBER_ME, isRememberMe ? user : string.Empty);

                    // The comparison is on the lower-cased name, so "Demo" or "DEMO" also skips
                    // the passcode. user is not null here because ExecuteLoginCommand rejected
                    // empty usernames.
                    if (user.ToLower() != "demo")
                    {
                        // Busy is released before the passcode step, so the busy gate is not held
                        // while it runs. The login is finished later by OnPasscodeValidated, not
                        // by this method.
                        Navigator.IsBusy = false;
                        // If the passcode step cannot start, the error popup opens with the
                        // current ErrorMessage and the login stays incomplete.
                        if (!await StartMFA(ServiceType.Login, BusinessFacade.Instance.UserName))
                        {
                            DisplayError = true;
                        }
                        return;
                    }
                }

                // Reached only by a fingerprint login or the demo user. The flag tells
                // StoreUserLoginData which kind of login it was.
                AuthenticationHandler.StoreUserLoginData(BusinessFacade.Instance.UserName, authToken.RefreshToken, isCredentialLogin);
                // Released before CompleteLogin so that the contact popup commands, which check
                // IsBusy, can run. The finally block clears it again after CompleteLogin returns.
                Navigator.IsBusy = false;
                await CompleteLogin();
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

        /// <summary>
        /// The passcode of a credential login was accepted: the login is stored (for fingerprint
        /// login) and the user goes on into the app.
        /// </summary>
        protected override async Task OnPasscodeValidated(string passcode, string result)
        {
            // DateTime.Now.ToString() uses the current culture, so the stored text follows the
            // device's date format.
            ConfigurationHandler.SaveConfigurationItem(LAST_MFA_DATE, DateTime.Now.ToString());
            // authToken is read with ?. so that, if a cancel has cleared it, a null refresh token
            // is stored instead of throwing.
            AuthenticationHandler.StoreUserLoginData(BusinessFacade.Instance.UserName, authToken?.RefreshToken, true);
            // Cleared so the password does not stay in memory or in the field after a successful
            // login.
            Password = string.Empty;
            await CompleteLogin();
        }

        /// <summary>
        /// Cancelling the passcode leaves the user signed out.
        /// </summary>
        protected override void OnMFACancelled()
        {
            // Undoes the stored login state of the credential sign-in that was waiting for the
            // passcode.
            ConfigurationHandler.ClearLoginData(true, false);
            // Dropping the token means a later OnPasscodeValidated without a new sign-in stores no
            // refresh token.
            authToken = null;
        }

        /// <summary>
        /// Records the login, loads the user's accounts and, unless the contact details must be
        /// confirmed first, routes into the app.
        /// </summary>
        private async Task CompleteLogin()
        {
            // Only IsLoading is set here; every caller has already released Navigator.IsBusy so
            // the popup commands stay usable.
            IsLoading = true;
            try
            {
                BusinessFacade.Instance.IsNewUserLogin = true;
                // Stored both in the facade and on this page. ShowContactVerificationPopup reads
                // the page flag to decide on the contact-us message.
                BusinessFacade.Instance.IsLoginInsideAllowedCountries = await AuthenticationHandler.IsLoginInsideAllowedCountries();
                IsLoginOutsideAllowedCountries = !BusinessFacade.Instance.IsLoginInsideAllowedCountries;

                ConfigurationHandler.SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType.UpdateLoginCount);
                UAEventsLogHandler.SendLoginAndDeviceInfo();
                // Not awaited; registration runs alongside, and its result and exceptions are not
                // observed here.
                _ = ConfigurationHandler.RegisterDeviceForPushNotification();

                // Read for each sign-in: the login page may have been reached by back, with the last
                // user's accounts kept.
                var userInfo = await AuthenticationHandler.GetUserInfo();
                // Any missing level in the response leaves the account list null rather than
                // throwing.
                BusinessFacade.Instance.UserAccountList = userInfo?.Result?.UserAccounts;

                // When the popup opens, routing waits for VerifyContactsCommand or
                // CloseContactVerificationPopupCommand.
                if (await ShowContactVerificationPopup())
                {
                    return;
                }

                await ContinueLoginRouting();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Shows the contact confirmation popup, filled with the contacts on file, when the user
        /// has not confirmed them yet; true when it is shown.
        /// </summary>
        private async Task<bool> ShowContactVerificationPopup()
        {
            var status = await CustomerManagerHandler.GetContactConfirmationStatus();
            // A failed or missing status skips the popup, as does a Result of true (already
            // confirmed), so the login still continues.
            if (status == null || !status.IsSuccess || status.Result)
            {
                return false;
            }

            var contacts = await CustomerManagerHandler.GetContactDetails();
            // Missing contacts become an empty list, so both fields open empty.
            var contactList = contacts?.Result?.Contacts ?? new List<ContactDetails>();
            var customer = new Customer { Contacts = contactList };
            // The EM and CP types are the same ones VerifyContactsCommand writes back for the
            // email and the mobile. Missing entries become empty strings, and the mobile is stored
            // already in phone format.
            confirmedEmail = EmailId = GetContactInfo(customer, "EM") ?? string.Empty;
            confirmedMobile = MobileNumber = (GetContactInfo(customer, "CP") ?? string.Empty).ToPhoneNumberFormat();
            EmailError = MobileError = string.Empty;
            ContactVerificationButtonText = "Confirm";
            // The contact-us message is added only when the login came from outside the allowed
            // countries.
            if (IsLoginOutsideAllowedCountries)
            {
                SetContactUsMessage();
            }

            // Resets the layout in case an earlier popup ended on the saved view.
            IsContactVerificationEntryLayoutVisible = true;
            IsContactVerificationPopupVisible = true;
            return true;
        }

        /// <summary>
        /// Runs a fingerprint login when it is turned on and the device has biometrics enrolled.
        /// </summary>
        public async Task CheckBiometricsAuthentication()
        {
            try
            {
                // No scan while anything is busy, while either popup is open, or when fingerprint
                // login is turned off.
                if (Navigator.IsBusy || IsMFAPopupVisible || IsContactVerificationPopupVisible || !AuthenticationHandler.GetBiometricsLoginEnabledFlag())
                {
                    return;
                }

                if (!await AuthenticationHandler.IsBiometricScanSetupInDevice())
                {
                    return;
                }

                // Null and whitespace both become an empty string before the scan call.
                if (string.IsNullOrWhiteSpace(BioMetricsType))
                {
                    BioMetricsType = string.Empty;
                }

                // An empty result ends quietly, so no error shows when the scan yields no token.
                var refreshToken = await AuthenticationHandler.CheckAndPerformBiometricScan(BioMetricsType);
                if (string.IsNullOrWhiteSpace(refreshToken))
                {
                    return;
                }

                AnalyticsService.LogEventsToGoogleAnalytics("Login", "Login Screen", "Login - Biometrics");
                // Passes the current username (the remembered one, if any) with a null password;
                // the refresh token makes this a fingerprint login.
                await AuthenticateUser(Username, null, refreshToken);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        #endregion Login Methods

        #region Commands
        private ICommand loginCommand;
        /// <summary>
        /// Created once on first read. The async lambda is not awaited by Command, so errors must
        /// be handled inside the login methods.
        /// </summary>
        public ICommand LoginCommand => loginCommand ??= new Command(async () => await ExecuteLoginCommand());

        private ICommand rememberMeCommand;
        /// <summary>
        /// Toggles only the local state; nothing is saved until the next successful credential
        /// login.
        /// </summary>
        public ICommand RememberMeCommand => rememberMeCommand ??= new Command(() => SetRememberMe(!isRememberMe));

        private ICommand forgotUsernameCommand;
        public ICommand ForgotUsernameCommand => forgotUsernameCommand ??= new Command(async () =>
        {
            // Each navigation command ignores taps while a login or other work holds the busy
            // gate.
            if (Navigator.IsBusy) return;
            AnalyticsService.LogEventsToGoogleAnalytics("Forgot Username", "Login Screen", "Login - Forgot Username");
            await Navigator.NavigateTo(PageName.ForgotUsernameView);
        });

        private ICommand forgotPasswordCommand;
        public ICommand ForgotPasswordCommand => forgotPasswordCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            AnalyticsService.LogEventsToGoogleAnalytics("Forgot Password", "Login Screen", "Login - Forgot Password");
            await Navigator.NavigateTo(PageName.ForgotPasswordView);
        });

        private ICommand registerCommand;
        public ICommand RegisterCommand => registerCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            AnalyticsService.LogEventsToGoogleAnalytics("Register", "Login Screen", "Login - Register");
            await Navigator.NavigateTo(PageName.RegistrationView);
        });

        private ICommand verifyContactsCommand;
        /// <summary>
        /// Confirms the contacts; edited ones are saved first and the popup then shows that the
        /// update was saved.
        /// </summary>
        public ICommand VerifyContactsCommand => verifyContactsCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;

            // Both errors are computed before returning, so both fields can show errors at once.
            EmailError = !IsEmailAddress(EmailId) ? INVALID_EMAIL : string.Empty;
            // The trimmed mobile must be exactly 12 characters. For example, 555-123-4567 passes,
            // while 5551234567 (10 characters) fails.
            MobileError = string.IsNullOrWhiteSpace(MobileNumber) || MobileNumber.Trim().Length != 12 ? INVALID_MOBILE : string.Empty;
            if (!string.IsNullOrWhiteSpace(EmailError) || !string.IsNullOrWhiteSpace(MobileError))
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                var changes = new List<ContactDetails>();
                // The trimmed email is compared with the value shown when the popup opened, so
                // added spaces alone do not count as an edit.
                if (EmailId.Trim() != confirmedEmail)
                {
                    changes.Add(new ContactDetails { ContactType = "EM", ContactInfo = EmailId.Trim() });
                }
                // Both sides are compared after TrimSpecialCharacters, so a change in formatting
                // alone is not sent as an update.
                if (MobileNumber.TrimSpecialCharacters() != confirmedMobile.TrimSpecialCharacters())
                {
                    changes.Add(new ContactDetails { ContactType = "CP", ContactInfo = MobileNumber.TrimSpecialCharacters() });
                }

                // Only edited contacts are sent. A failed update shows the error and returns
                // before the confirmation call.
                if (changes.Any())
                {
                    var update = await CustomerManagerHandler.UpdateCustomerContact(new UpdateContactRequest { Contacts = changes });
                    if (update == null || !update.IsSuccess)
                    {
                        ErrorMessage = update?.ErrorMessage;
                        DisplayError = true;
                        return;
                    }
                }

                // Called both after a successful update and when nothing was edited.
                await CustomerManagerHandler.ConfirmContactDetails();
                // After an edit, the popup switches to the saved layout and routing waits for
                // CloseContactVerificationPopupCommand.
                if (changes.Any())
                {
                    IsContactVerificationEntryLayoutVisible = false;
                    return;
                }

                // Without edits, the popup closes and busy is released before routing, as in
                // AuthenticateUser.
                IsContactVerificationPopupVisible = false;
                Navigator.IsBusy = false;
                await ContinueLoginRouting();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        });

        private ICommand closeContactVerificationPopupCommand;
        /// <summary>
        /// Skip (outside the allowed countries) or Continue after the saved message: on into the
        /// app.
        /// </summary>
        public ICommand CloseContactVerificationPopupCommand => closeContactVerificationPopupCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            // The layout is reset so the next popup opens on the entry fields.
            IsContactVerificationPopupVisible = false;
            IsContactVerificationEntryLayoutVisible = true;
            IsLoading = true;
            try
            {
                await ContinueLoginRouting();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        });
        #endregion Commands
    }
}
