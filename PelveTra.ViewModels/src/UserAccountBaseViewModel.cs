/*
 * Drives two credential screens from one base class: a live check of a new password against five
 * criteria, and a one-time passcode popup. A subclass calls StartMFA, which stores the service
 * type, username and e-mail in fields. SendPasscode, the validate command and both resend commands
 * read those fields, not their own arguments. The contact list is kept in
 * BusinessFacade.Instance.MfaUserContacts, so the popup text, the resend and the e-mail fallback
 * link all work from the same entries. A valid code closes the popup and passes the trimmed code
 * and the server result to OnPasscodeValidated; cancelling calls OnMFACancelled.
 */
using System;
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
    /// Base of the screens that handle an online account's credentials: the new-password layout
    /// (criteria lookup) and the one-time passcode popup (send, send again, validate, cancel).
    /// A subclass starts the passcode step with StartMFA and continues in OnPasscodeValidated.
    /// </summary>
    public class UserAccountBaseViewModel : BaseViewModel
    {
        #region Constants
        /// <summary>
        /// Fill colours for the criteria indicators; PasswordCriteriaLookup switches each indicator
        /// between these two.
        /// </summary>
        private static readonly Color CRITERIA_MET_COLOR = Color.FromArgb("#3D9B35");
        private static readonly Color CRITERIA_NOT_MET_COLOR = Color.FromArgb("#CBCFD4");
        /// <summary>
        /// Shown when validation fails and the server gives no message of its own.
        /// </summary>
        private const string INVALID_PASSCODE_ERROR = "Invalid code. Please try again.";
        /// <summary>
        /// Shown when the field is blank, without calling the server.
        /// </summary>
        private const string EMPTY_PASSCODE_ERROR = "Please enter the code";
        #endregion Constants

        #region Private Members
        private string newPassword;
        private string confirmPassword;
        private string newPasswordError;
        private string confirmPasswordError;
        /// <summary>
        /// All five indicators start unmet, which matches an empty password.
        /// </summary>
        private Color charactersImage = CRITERIA_NOT_MET_COLOR;
        private Color lowerCaseImage = CRITERIA_NOT_MET_COLOR;
        private Color upperCaseImage = CRITERIA_NOT_MET_COLOR;
        private Color numberImage = CRITERIA_NOT_MET_COLOR;
        private Color specialCharImage = CRITERIA_NOT_MET_COLOR;
        private bool isMFAPopupVisible;
        private string passcode;
        private string sendCodeText;
        private bool isInvalidPasscodeErrorVisible;
        private string invalidPasscodeError;
        /// <summary>
        /// Overwritten with the error text whenever a validation error is shown.
        /// </summary>
        private string accessibilitySecureCode = "confirm";
        private string accessibilitySendAgain = "Send again";
        private bool isPhoneAccessNotAvailableLinkVisible;
        /// <summary>
        /// Set by StartMFA and read by every later send and by validation; until StartMFA runs,
        /// they hold their defaults.
        /// </summary>
        private ServiceType mfaServiceType;
        private string mfaUsername;
        private string mfaEmail;

        /// <summary>
        /// Number of character classes (lower case, upper case, number, special character) the
        /// new password contains; the length is checked on its own.
        /// </summary>
        protected int criteriaCount;
        #endregion Private Members

        #region Properties

        #region New Password
        public string NewPassword { get => newPassword; set { newPassword = value; OnPropertyChanged(nameof(NewPassword)); } }
        public string ConfirmPassword { get => confirmPassword; set { confirmPassword = value; OnPropertyChanged(nameof(ConfirmPassword)); } }
        public string NewPasswordError { get => newPasswordError; set { newPasswordError = value; OnPropertyChanged(nameof(NewPasswordError)); } }
        public string ConfirmPasswordError { get => confirmPasswordError; set { confirmPasswordError = value; OnPropertyChanged(nameof(ConfirmPasswordError)); } }
        public Color CharactersImage { get => charactersImage; set { charactersImage = value; OnPropertyChanged(nameof(CharactersImage)); } }
        public Color LowerCaseImage { get => lowerCaseImage; set { lowerCaseImage = value; OnPropertyChanged(nameof(LowerCaseImage)); } }
        public Color UpperCaseImage { get => upperCaseImage; set { upperCaseImage = value; OnPropertyChanged(nameof(UpperCaseImage)); } }
        public Color NumberImage { get => numberImage; set { numberImage = value; OnPropertyChanged(nameof(NumberImage)); } }
        public Color SpecialCharImage { get => specialCharImage; set { specialCharImage = value; OnPropertyChanged(nameof(SpecialCharImage)); } }
        #endregion New Password

        #region MFA
        public bool IsMFAPopupVisible { get => isMFAPopupVisible; set { isMFAPopupVisible = value; OnPropertyChanged(nameof(IsMFAPopupVisible)); } }
        public string Passcode { get => passcode; set { passcode = value; OnPropertyChanged(nameof(Passcode)); } }
        public string SendCodeText { get => sendCodeText; set { sendCodeText = value; OnPropertyChanged(nameof(SendCodeText)); } }
        public bool IsInvalidPasscodeErrorVisible { get => isInvalidPasscodeErrorVisible; set { isInvalidPasscodeErrorVisible = value; OnPropertyChanged(nameof(IsInvalidPasscodeErrorVisible)); } }
        public string InvalidPasscodeError { get => invalidPasscodeError; set { invalidPasscodeError = value; OnPropertyChanged(nameof(InvalidPasscodeError)); } }
        public string AccessibilitySecureCode { get => accessibilitySecureCode; set { accessibilitySecureCode = value; OnPropertyChanged(nameof(AccessibilitySecureCode)); } }
        public string AccessibilitySendAgain { get => accessibilitySendAgain; set { accessibilitySendAgain = value; OnPropertyChanged(nameof(AccessibilitySendAgain)); } }
        public bool IsPhoneAccessNotAvailableLinkVisible { get => isPhoneAccessNotAvailableLinkVisible; set { isPhoneAccessNotAvailableLinkVisible = value; OnPropertyChanged(nameof(IsPhoneAccessNotAvailableLinkVisible)); } }
        #endregion MFA

        #endregion Properties

        #region New Password Methods
        /// <summary>
        /// Colours the five criteria of the new password (length of 8 or more, lower case, upper
        /// case, number, special character) and counts the four character classes it contains
        /// into criteriaCount.
        /// </summary>
        public void PasswordCriteriaLookup()
        {
            // A null password is treated as empty, so every criterion reads unmet and
            // criteriaCount becomes 0.
            var password = NewPassword ?? string.Empty;
            var hasLength = password.Length >= 8;
            var hasLower = password.Any(char.IsLower);
            var hasUpper = password.Any(char.IsUpper);
            var hasNumber = password.Any(char.IsDigit);
            // Special means neither a letter, a digit nor white space. In "Ab1 !", the space does
            // not count but "!" does.
            var hasSpecial = password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));

            CharactersImage = hasLength ? CRITERIA_MET_COLOR : CRITERIA_NOT_MET_COLOR;
            LowerCaseImage = hasLower ? CRITERIA_MET_COLOR : CRITERIA_NOT_MET_COLOR;
            UpperCaseImage = hasUpper ? CRITERIA_MET_COLOR : CRITERIA_NOT_MET_COLOR;
            NumberImage = hasNumber ? CRITERIA_MET_COLOR : CRITERIA_NOT_MET_COLOR;
            SpecialCharImage = hasSpecial ? CRITERIA_MET_COLOR : CRITERIA_NOT_MET_COLOR;

            // Length is left out of the count. "abc123!" has lower case, number and special, so
            // criteriaCount is 3, while CharactersImage stays unmet because the password has only
            // 7 characters.
            criteriaCount = new[] { hasLower, hasUpper, hasNumber, hasSpecial }.Count(met => met);
        }
        #endregion New Password Methods

        #region MFA Methods
        /// <summary>
        /// Looks up the user's passcode contacts, sends a code and shows the passcode popup. False
        /// (with ErrorMessage set) when the user or the send fails.
        /// </summary>
        protected async Task<bool> StartMFA(ServiceType serviceType, string username, string email = "")
        {
            // Stored first because SendPasscode and the commands read these fields rather than the
            // arguments.
            mfaServiceType = serviceType;
            mfaUsername = username;
            mfaEmail = email ?? string.Empty;
            // Clears any code and error left over from an earlier attempt.
            Passcode = string.Empty;
            IsInvalidPasscodeErrorVisible = false;

            // A registration code goes to the e-mail given: there is no user to look up yet.
            if (serviceType == ServiceType.Registration)
            {
                // Replaces any contacts stored by an earlier run with one e-mail entry, so the
                // popup text names that address.
                BusinessFacade.Instance.MfaUserContacts = new OTPUserContacts { DeliveryMethod = new List<OTPContact> { new OTPContact { Type = "email", Contact = mfaEmail } } };
                return await SendPasscode(false);
            }

            // A null response, a failed call or a missing result stops here. The server's message,
            // if any, goes to ErrorMessage, no code is sent and the popup stays hidden.
            var contactsResponse = await AuthenticationHandler.ValidateUserAndGetContactInfo(serviceType, username, mfaEmail);
            if (contactsResponse == null || !contactsResponse.IsSuccess || contactsResponse.Result == null)
            {
                ErrorMessage = contactsResponse?.ErrorMessage;
                return false;
            }

            // Saved on the facade so that the popup text, the resend and the e-mail link all see
            // the same list.
            BusinessFacade.Instance.MfaUserContacts = contactsResponse.Result;
            return await SendPasscode(false);
        }

        private async Task<bool> SendPasscode(bool isResend)
        {
            var response = await AuthenticationHandler.SendPasscode(mfaServiceType, mfaUsername, mfaEmail);
            if (response == null || !response.IsSuccess)
            {
                ErrorMessage = response?.ErrorMessage;
                // Only a resend shows the error inside the popup. A first send reports failure to
                // the caller through ErrorMessage and the false result.
                if (isResend)
                {
                    InvalidPasscodeError = string.IsNullOrWhiteSpace(response?.ErrorMessage) ? GENERIC_ERROR_MESSAGE : response.ErrorMessage;
                    IsInvalidPasscodeErrorVisible = true;
                }
                return false;
            }

            var contacts = BusinessFacade.Instance.MfaUserContacts;
            // Uses IsSelected when it is a valid index, otherwise the first contact. With two
            // contacts and IsSelected at 5, the first contact is named; with no list at all,
            // selected is null.
            var selected = contacts?.DeliveryMethod != null && contacts.IsSelected >= 0 && contacts.IsSelected < contacts.DeliveryMethod.Count
                ? contacts.DeliveryMethod[contacts.IsSelected] : contacts?.DeliveryMethod?.FirstOrDefault();
            // With no contact value, the text falls back to a generic phrase, so the sentence
            // stays readable.
            var destination = string.IsNullOrWhiteSpace(selected?.Contact) ? "your contact on file" : selected.Contact;
            SendCodeText = isResend ? $"A new one-time code has been sent to {destination}. Please enter it below."
                                    : $"We have sent a one-time code to {destination}. Please enter it below.";
            AccessibilitySendAgain = isResend ? "Code sent again" : "Send again";

            // The link offers the e-mail address when the code went to a phone.
            IsPhoneAccessNotAvailableLinkVisible = selected != null && !IsEmailContact(selected)
                                                   && contacts.DeliveryMethod.Any(IsEmailContact);
            // The popup opens only after a successful send, so a failed first send never shows it.
            IsMFAPopupVisible = true;
            return true;
        }

        private static bool IsEmailContact(OTPContact contact)
        {
            // Either test is enough. A Type containing "email" in any case counts, and so does a
            // Contact value containing an @ even with no Type. A null Type and Contact give false.
            return contact.Type?.ToUpper().Contains("EMAIL") == true || contact.Contact?.Contains("@") == true;
        }

        /// <summary>
        /// Called once the passcode was accepted; result is what the validation returned.
        /// </summary>
        protected virtual Task OnPasscodeValidated(string passcode, string result)
        {
            // The default does nothing; a subclass overrides it to carry on after the code is
            // accepted.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when the passcode popup is cancelled.
        /// </summary>
        protected virtual void OnMFACancelled()
        {
        }

        private async Task ExecuteValidatePasscodeCommand()
        {
            // A tap while another step is running is ignored.
            if (Navigator.IsBusy)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(Passcode))
            {
                // The same text feeds the visible error and the accessibility label.
                AccessibilitySecureCode = InvalidPasscodeError = EMPTY_PASSCODE_ERROR;
                IsInvalidPasscodeErrorVisible = true;
                return;
            }

            // Setting IsBusy also makes both send commands ignore taps while validation runs.
            Navigator.IsBusy = IsLoading = true;
            try
            {
                // The code is trimmed, so spaces pasted along with it do not fail validation.
                var response = await AuthenticationHandler.ValidatePasscode(mfaServiceType, mfaUsername, Passcode.Trim());
                if (response == null || !response.IsSuccess)
                {
                    AccessibilitySecureCode = InvalidPasscodeError = string.IsNullOrWhiteSpace(response?.ErrorMessage) ? INVALID_PASSCODE_ERROR : response.ErrorMessage;
                    IsInvalidPasscodeErrorVisible = true;
                    return;
                }

                // Captured before Passcode is cleared on the next lines; the hook receives this
                // copy.
                var validatedPasscode = Passcode.Trim();
                IsMFAPopupVisible = false;
                IsInvalidPasscodeErrorVisible = false;
                Passcode = string.Empty;
                // Released before the hook runs, so code in the hook that checks Navigator.IsBusy
                // is not turned away. The finally block clears it again afterwards.
                Navigator.IsBusy = false;
                await OnPasscodeValidated(validatedPasscode, response.Result);
            }
            catch (Exception ex)
            {
                // An exception from the server call or from the hook is logged and not rethrown.
                Logger.LogError(ex);
            }
            finally
            {
                // Runs on the early returns as well, so a rejected code never leaves the screen
                // busy.
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion MFA Methods

        #region Commands
        private ICommand validatePasscodeCommand;
        /// <summary>
        /// Created once on first use and reused after that.
        /// </summary>
        public ICommand ValidatePasscodeCommand => validatePasscodeCommand ??= new Command(async () => await ExecuteValidatePasscodeCommand());

        private ICommand sendPasscodeCommand;
        /// <summary>
        /// "TRY_AGAIN" from the popup's Send again button sends a new code.
        /// </summary>
        public ICommand SendPasscodeCommand => sendPasscodeCommand ??= new Command<object>(async (parameter) =>
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = IsLoading = true;
            try
            {
                Passcode = string.Empty;
                IsInvalidPasscodeErrorVisible = false;
                // Any other parameter, or none, sends as a first send. The text then says "We have
                // sent", and a failure sets only ErrorMessage without showing the popup error.
                await SendPasscode(parameter?.ToString() == "TRY_AGAIN");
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

        private ICommand phoneAccessNotAvailableLinkCommand;
        /// <summary>
        /// Sends the code to the e-mail address on file instead of the phone.
        /// </summary>
        public ICommand PhoneAccessNotAvailableLinkCommand => phoneAccessNotAvailableLinkCommand ??= new Command(async () =>
        {
            var contacts = BusinessFacade.Instance.MfaUserContacts;
            // Does nothing without a contact list or while another step runs.
            if (contacts?.DeliveryMethod == null || Navigator.IsBusy)
            {
                return;
            }
            // Takes the first entry that counts as e-mail; if there is none, nothing is sent.
            var emailIndex = contacts.DeliveryMethod.FindIndex(IsEmailContact);
            if (emailIndex < 0)
            {
                return;
            }

            // The e-mail entry is selected first, so SendPasscode names it in the popup text and
            // hides the link, because the selection is no longer a phone.
            contacts.IsSelected = emailIndex;
            Navigator.IsBusy = IsLoading = true;
            try
            {
                Passcode = string.Empty;
                IsInvalidPasscodeErrorVisible = false;
                // Sent as a resend, so a failure is shown inside the open popup.
                await SendPasscode(true);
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

        private ICommand cancelMFACommand;
        public ICommand CancelMFACommand => cancelMFACommand ??= new Command(() =>
        {
            // Closes without any server call. The stored service type, username and contacts
            // remain until the next StartMFA.
            IsMFAPopupVisible = false;
            IsInvalidPasscodeErrorVisible = false;
            Passcode = string.Empty;
            OnMFACancelled();
        });
        #endregion Commands
    }
}
