/*
 * Collects the username, password and marketing choice for a new online account, then creates it.
 * The RegistrationRequest handed over by the previous page is kept in registrationRequest, and
 * RegisterCustomer fills it in before sending it. Next checks the username (local rules, then the
 * service, cached in IsUsernameAccepted) and the password. If the request has already passed MFA,
 * Next registers at once; otherwise StartMFA sends a code, and OnPasscodeValidated marks the
 * request and registers. Navigator.IsBusy blocks re-entry, and isRegistered tells the alert-close
 * handler to move on to the login page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// The last registration step: the username, the password and the marketing opt-in of the new online account.
    /// </summary>
    public class RegisterUserViewModel : UserAccountBaseViewModel
    {
        #region Constants
        private const string CHECKBOX_CHECKED = "checkbox_checked.png";
        private const string CHECKBOX_UNCHECKED = "checkbox_unchecked.png";
        #endregion Constants

        #region Private Members
        private string errorText;
        private bool isErrorVisible;
        private bool isUsernameAccepted;
        /// <summary>
        /// Starts out matching the unchecked image and a false isReceiveUpdates, so the three stay
        /// in step from the first toggle on.
        /// </summary>
        private string receiveUpdatesAccessibilityText = "Receive updates unchecked";
        private string receiveUpdatesImage = CHECKBOX_UNCHECKED;
        private string username;
        private string usernameError;
        /// <summary>
        /// Only ExecuteReceiveUpdatesCommand flips this flag. Because it starts false, an untouched
        /// checkbox sends the marketing opt-out flag "Y".
        /// </summary>
        private bool isReceiveUpdates;
        /// <summary>
        /// Set only after the service reports success. While it is false, closing an alert leaves
        /// the user on this page.
        /// </summary>
        private bool isRegistered;
        /// <summary>
        /// This is the object that was passed in by navigation. Username, password and marketing
        /// choice are written into it, and HasPassedMfa is set on it once the code is accepted.
        /// </summary>
        private RegistrationRequest registrationRequest;
        #endregion Private Members

        #region Properties
        public string ErrorText { get => errorText; set { errorText = value; OnPropertyChanged(nameof(ErrorText)); } }
        public bool IsErrorVisible { get => isErrorVisible; set { isErrorVisible = value; OnPropertyChanged(nameof(IsErrorVisible)); } }
        /// <summary>
        /// Holds the result of the last full username check. ExecuteNextCommand skips the service
        /// call while this is true.
        /// </summary>
        public bool IsUsernameAccepted { get => isUsernameAccepted; set { isUsernameAccepted = value; OnPropertyChanged(nameof(IsUsernameAccepted)); } }
        public string ReceiveUpdatesAccessibilityText { get => receiveUpdatesAccessibilityText; set { receiveUpdatesAccessibilityText = value; OnPropertyChanged(nameof(ReceiveUpdatesAccessibilityText)); } }
        public string ReceiveUpdatesImage { get => receiveUpdatesImage; set { receiveUpdatesImage = value; OnPropertyChanged(nameof(ReceiveUpdatesImage)); } }
        public string Username { get => username; set { username = value; OnPropertyChanged(nameof(Username)); } }
        public string UsernameError { get => usernameError; set { usernameError = value; OnPropertyChanged(nameof(UsernameError)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Args: the verified RegistrationRequest of the earlier steps.
        /// </summary>
        public override void Init(params object[] args)
        {
            base.Init(args);
            // A missing argument, or one of another type, leaves null here; the next line then
            // replaces it with an empty request, so later code never dereferences null.
            registrationRequest = args.HasValidItem() ? args[0] as RegistrationRequest : null;
            registrationRequest ??= new RegistrationRequest();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RegisterUserView;
            AnalyticsService.LogScreenToGoogleAnalytics("Register User");
        }

        /// <summary>
        /// The code sent to the account's e-mail was accepted: the account is created.
        /// </summary>
        protected override async Task OnPasscodeValidated(string passcode, string result)
        {
            // The flag is set before registering. If registration then fails, pressing Next again
            // goes straight to RegisterCustomer without sending another code.
            registrationRequest.HasPassedMfa = true;
            await RegisterCustomer();
        }

        /// <summary>
        /// Closing the alert of a created account opens the login page, where the new user signs
        /// in; the registration pages are dropped.
        /// </summary>
        protected override async void ExecuteCloseAlertPopupCommand()
        {
            // The base handler runs first, for every alert. The navigation below happens only
            // after a successful registration.
            base.ExecuteCloseAlertPopupCommand();
            if (!isRegistered)
            {
                return;
            }

            // Both password fields are emptied before leaving, so the typed password is not kept
            // in the bound properties.
            NewPassword = ConfirmPassword = string.Empty;
            await Navigator.NavigateTo(PageName.LoginView);
            // The root reset comes after the login page has been opened.
            Navigator.ResetRootView();
        }
        #endregion Overridable Methods

        #region Username
        private ICommand validateUsernameCommand;
        /// <summary>
        /// Any exception from the check is caught and logged in ExecuteValidateUsernameCommand, so
        /// it never escapes the command.
        /// </summary>
        public ICommand ValidateUsernameCommand => validateUsernameCommand ??= new Command<object>(async (parameter) => await ExecuteValidateUsernameCommand(parameter));

        /// <summary>
        /// Checks the username's rules, then asks the registration service whether it is free.
        /// </summary>
        private async Task ExecuteValidateUsernameCommand(object parameter)
        {
            try
            {
                await ValidateUsername();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// 6 to 15 letters and digits, starting with a letter, that no other user has; sets
        /// UsernameError and IsUsernameAccepted.
        /// </summary>
        private async Task<bool> ValidateUsername()
        {
            // Cleared before any check, so a failed or interrupted check never leaves an earlier
            // acceptance in place.
            IsUsernameAccepted = false;
            if (string.IsNullOrWhiteSpace(Username))
            {
                UsernameError = "Please enter a username";
                return false;
            }

            var username = Username.Trim();
            // The trimmed name must be 6 to 15 characters long, start with a letter and contain
            // only letters or digits. For example, "ab12" fails on length, "1abcdef" fails on its
            // first character and "abc_def" fails on the underscore, while "abc123" passes.
            // char.IsLetter also accepts non-ASCII letters.
            if (username.Length < 6 || username.Length > 15 || !char.IsLetter(username[0]) || !username.All(char.IsLetterOrDigit))
            {
                UsernameError = "Your username must have 6 to 15 characters and begin with a letter. Special characters are not allowed.";
                return false;
            }

            // The service receives the trimmed name, which is the same value RegisterCustomer
            // later sends.
            var response = await RegistrationHandler.ValidateUsername(username);
            if (response == null || !response.IsSuccess)
            {
                // Shows the service's message when it gives one; otherwise, or when there is no
                // response at all, shows GENERIC_ERROR_MESSAGE.
                UsernameError = string.IsNullOrWhiteSpace(response?.ErrorMessage) ? GENERIC_ERROR_MESSAGE : response.ErrorMessage;
                return false;
            }

            // The name may have been changed while the service answered.
            if (Username?.Trim() != username)
            {
                // Returns without an error message and leaves IsUsernameAccepted false, so the
                // next Next checks the edited name from scratch.
                return false;
            }

            UsernameError = string.Empty;
            IsUsernameAccepted = true;
            return true;
        }

        /// <summary>
        /// The view binds this spelling; the code-behind uses AccessibilityNext.
        /// </summary>
        public string AccessibiltyNext { get => AccessibilityNext; set { AccessibilityNext = value; OnPropertyChanged(nameof(AccessibiltyNext)); } }
        #endregion Username

        #region Registration Methods
        /// <summary>
        /// Sets the password errors; false when the password breaks a rule or the confirmation
        /// differs.
        /// </summary>
        private bool ValidatePassword()
        {
            // Both errors are cleared first, so old messages don't linger. Both empty fields are
            // reported together before the method returns.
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
                return false;
            }

            // The rule is read from criteriaCount right after PasswordCriteriaLookup runs. It
            // needs at least 8 characters and at least 3 counted criteria, so a 7-character
            // password fails whatever its criteria.
            PasswordCriteriaLookup();
            if (NewPassword.Length < 8 || criteriaCount < 3)
            {
                NewPasswordError = "Password requirements not met!";
                return false;
            }
            // The match is compared only after the rules pass, so a mismatch is reported on the
            // confirmation field alone.
            if (NewPassword != ConfirmPassword)
            {
                ConfirmPasswordError = "Password fields do not match!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the online account with the username, the password and the marketing choice.
        /// </summary>
        private async Task RegisterCustomer()
        {
            // Two paths call this method: ExecuteNextCommand after an earlier MFA, and
            // OnPasscodeValidated after a code is accepted.
            IsErrorVisible = false;
            Navigator.IsBusy = IsLoading = true;
            try
            {
                // Uses the same trimmed form that ValidateUsername checked with the service.
                registrationRequest.Username = Username.Trim();
                registrationRequest.Password = NewPassword;
                // The flag records an opt-out, so it is the inverse of the checkbox: ticked sends
                // "N" and unticked sends "Y".
                registrationRequest.CustomerSecurityProfile = new ProfileUpdateRequest { MarketingOptOutFlag = isReceiveUpdates ? "N" : "Y" };

                var response = await RegistrationHandler.RegisterCustomer(registrationRequest);
                if (response == null || !response.IsSuccess)
                {
                    // The same message goes to AccessibilityNext, so the failure is announced as
                    // well as displayed.
                    AccessibilityNext = ErrorText = string.IsNullOrWhiteSpace(response?.ErrorMessage) ? GENERIC_ERROR_MESSAGE : response.ErrorMessage;
                    IsErrorVisible = true;
                    return;
                }

                // Set before the alert is shown, so closing it takes the login route in
                // ExecuteCloseAlertPopupCommand.
                isRegistered = true;
                AnalyticsService.LogEventsToGoogleAnalytics("Register", "Registration", "Registration - Success");
                AlertButtonText = "Login";
                DisplayAlertPopup("tick_large.png", "Registration Complete", "Your online account has been created. Please login with your username and password.", true);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Runs on success, failure and exception, so the page is never left busy.
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion Registration Methods

        #region Commands
        private ICommand backCommand;
        /// <summary>
        /// NavigateBackWhenIdle is awaited inside the command's lambda.
        /// </summary>
        public ICommand BackCommand => backCommand ??= new Command(async () => await NavigateBackWhenIdle());

        private ICommand nextCommand;
        public ICommand NextCommand => nextCommand ??= new Command<object>(async (parameter) => await ExecuteNextCommand(parameter));

        private ICommand receiveUpdatesCommand;
        public ICommand ReceiveUpdatesCommand => receiveUpdatesCommand ??= new Command<object>(async (parameter) => await ExecuteReceiveUpdatesCommand(parameter));

        /// <summary>
        /// Checks the username and password; the account is created once a code sent to its
        /// e-mail was confirmed (here, unless the first step did so already).
        /// </summary>
        private async Task ExecuteNextCommand(object parameter)
        {
            // Ignores taps while another operation holds the navigator busy, so the service calls
            // cannot overlap.
            if (Navigator.IsBusy)
            {
                return;
            }

            IsErrorVisible = false;
            Navigator.IsBusy = IsLoading = true;
            try
            {
                // Short-circuit evaluation means an accepted username is not sent to the service
                // again. The password check still runs, so both kinds of error can show at once.
                var isUsernameValid = IsUsernameAccepted || await ValidateUsername();
                var isPasswordValid = ValidatePassword();
                // Announces only the first problem. The username error comes first; otherwise the
                // new-password error, then the confirmation error; "Next" when everything is
                // valid.
                AccessibilityNext = !isUsernameValid ? UsernameError : !isPasswordValid ? (string.IsNullOrWhiteSpace(NewPasswordError) ? ConfirmPasswordError : NewPasswordError) : "Next";
                // The network is checked only after both fields are valid, so input errors show
                // even when offline.
                if (!isUsernameValid || !isPasswordValid || !IsNetworkAvailable(true))
                {
                    return;
                }

                // The busy flag is released before the next stage, while IsLoading stays raised
                // until the finally block. RegisterCustomer sets both flags again itself.
                Navigator.IsBusy = false;
                if (registrationRequest.HasPassedMfa)
                {
                    // A request that passed MFA earlier is registered without sending another
                    // code.
                    await RegisterCustomer();
                }
                else if (!await StartMFA(ServiceType.Registration, registrationRequest.Email, registrationRequest.Email))
                {
                    // When StartMFA reports false, the base error display is shown. On success,
                    // the flow continues in OnPasscodeValidated once the code is accepted.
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

        /// <summary>
        /// Ticks or clears the wish to receive updates and news.
        /// </summary>
        private Task ExecuteReceiveUpdatesCommand(object parameter)
        {
            // Each tap flips the flag, and the image and screen-reader text follow it, so all
            // three always agree.
            isReceiveUpdates = !isReceiveUpdates;
            ReceiveUpdatesImage = isReceiveUpdates ? CHECKBOX_CHECKED : CHECKBOX_UNCHECKED;
            ReceiveUpdatesAccessibilityText = isReceiveUpdates ? "Receive updates checked" : "Receive updates unchecked";
            // Nothing here is asynchronous; the completed task only fits the Task-returning shape
            // used by the command lambda.
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
