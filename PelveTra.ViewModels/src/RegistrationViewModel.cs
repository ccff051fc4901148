/*
 * Runs the first registration step for either an individual (SSN, birth year, e-mail, mobile) or a
 * trust (tax id, policy number, insured's birth year), then asks the registration service whether
 * the customer exists. Each input property recomputes its validity flag every time it is set. The
 * Next command turns those flags into per-field error messages before anything is sent. A
 * successful check builds a RegistrationRequest that goes to the next page, either directly or
 * after the e-mail passcode is accepted and OnPasscodeValidated forwards it.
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
    /// The first registration step: identifies an individual (SSN, birth year) or a trust (tax id, policy, insured's birth year) as a customer.
    /// </summary>
    public class RegistrationViewModel : UserAccountBaseViewModel
    {
        #region Private Members
        private string accessibilitySave;
        private string birthYear;
        private string birthYearError;
        private string email;
        private string emailError;
        private string insuredBirthYear;
        private string insuredBirthYearError;
        private bool isTrustRegistration;
        private bool isValidBirthYear;
        private bool isValidCustomer;
        private bool isValidInsuredBirthYear;
        private bool isValidSSN;
        private bool isValidTaxId;
        private string mobile;
        private string mobileError;
        private string policyNumber;
        private string policyNumberError;
        private string sSN;
        private string sSNError;
        private string taxId;
        private string taxIdError;
        /// <summary>
        /// Stays null until Init's configuration load finishes. While it is null, SSN and tax id
        /// checks test the format only.
        /// </summary>
        private InvalidSsnTinInfo invalidSsnTinInfo;
        /// <summary>
        /// Built by ExecuteNextCommand and kept so that OnPasscodeValidated can forward the same
        /// request after the passcode step.
        /// </summary>
        private RegistrationRequest registrationRequest;
        #endregion Private Members

        #region Properties
        public string AccessibilitySave { get => accessibilitySave; set { accessibilitySave = value; OnPropertyChanged(nameof(AccessibilitySave)); } }
        /// <summary>
        /// The validity flag follows the text on every set. Validate methods only read it, so they
        /// never re-run the year check themselves.
        /// </summary>
        public string BirthYear { get => birthYear; set { birthYear = value; OnPropertyChanged(nameof(BirthYear)); IsValidBirthYear = IsBirthYear(value); } }
        public string BirthYearError { get => birthYearError; set { birthYearError = value; OnPropertyChanged(nameof(BirthYearError)); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string InsuredBirthYear { get => insuredBirthYear; set { insuredBirthYear = value; OnPropertyChanged(nameof(InsuredBirthYear)); IsValidInsuredBirthYear = IsBirthYear(value); } }
        public string InsuredBirthYearError { get => insuredBirthYearError; set { insuredBirthYearError = value; OnPropertyChanged(nameof(InsuredBirthYearError)); } }
        public bool IsTrustRegistration { get => isTrustRegistration; set { isTrustRegistration = value; OnPropertyChanged(nameof(IsTrustRegistration)); } }
        public bool IsValidBirthYear { get => isValidBirthYear; set { isValidBirthYear = value; OnPropertyChanged(nameof(IsValidBirthYear)); } }
        public bool IsValidCustomer { get => isValidCustomer; set { isValidCustomer = value; OnPropertyChanged(nameof(IsValidCustomer)); } }
        public bool IsValidInsuredBirthYear { get => isValidInsuredBirthYear; set { isValidInsuredBirthYear = value; OnPropertyChanged(nameof(IsValidInsuredBirthYear)); } }
        public bool IsValidSSN { get => isValidSSN; set { isValidSSN = value; OnPropertyChanged(nameof(IsValidSSN)); } }
        public bool IsValidTaxId { get => isValidTaxId; set { isValidTaxId = value; OnPropertyChanged(nameof(IsValidTaxId)); } }
        /// <summary>
        /// Only the count of digits matters, so formatting is ignored. For example, "(555)
        /// 123-4567" holds 10 digits and is valid. A null value compares null to 10, which gives
        /// false.
        /// </summary>
        public string Mobile { get => mobile; set { mobile = value; OnPropertyChanged(nameof(Mobile)); IsValidMobile = value?.Count(char.IsDigit) == 10; } }
        public string MobileError { get => mobileError; set { mobileError = value; OnPropertyChanged(nameof(MobileError)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public string PolicyNumberError { get => policyNumberError; set { policyNumberError = value; OnPropertyChanged(nameof(PolicyNumberError)); } }
        /// <summary>
        /// The invalid list is read at the moment the value is set. An SSN typed before Init
        /// finishes loading is checked for format only, and its flag is not recomputed when the
        /// list arrives.
        /// </summary>
        public string SSN { get => sSN; set { sSN = value; OnPropertyChanged(nameof(SSN)); IsValidSSN = IsTaxNumber(value, invalidSsnTinInfo?.InvalidSSNs); } }
        public string SSNError { get => sSNError; set { sSNError = value; OnPropertyChanged(nameof(SSNError)); } }
        /// <summary>
        /// Same rule as SSN, but checked against the configuration's list of invalid tax ids.
        /// </summary>
        public string TaxId { get => taxId; set { taxId = value; OnPropertyChanged(nameof(TaxId)); IsValidTaxId = IsTaxNumber(value, invalidSsnTinInfo?.InvalidTINs); } }
        public string TaxIdError { get => taxIdError; set { taxIdError = value; OnPropertyChanged(nameof(TaxIdError)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Loads the mobile configuration, whose lists name the SSNs and tax ids that are never
        /// valid.
        /// </summary>
        public override async void Init(params object[] args)
        {
            // Init is async void, so any exception has to be caught and logged here. A failed load
            // leaves invalidSsnTinInfo null, and the format checks still apply.
            try
            {
                base.Init(args);
                // A null configuration also leaves the list info null, through the
                // null-conditional.
                invalidSsnTinInfo = (await ConfigurationHandler.GetCustomerAppMobileConfiguration())?.InvalidSsnTinInfo;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Records which page is showing before the screen is logged to analytics.
            Navigator.CurrentPage = PageName.RegistrationView;
            AnalyticsService.LogScreenToGoogleAnalytics("Registration");
        }

        /// <summary>
        /// The code sent to the e-mail on record was accepted: the account's credentials follow.
        /// </summary>
        protected override async Task OnPasscodeValidated(string passcode, string result)
        {
            // Relies on registrationRequest having been set by ExecuteNextCommand before the
            // passcode flow started. The flag marks on the forwarded request that MFA is done.
            registrationRequest.HasPassedMfa = true;
            await Navigator.NavigateTo(PageName.RegisterUserView, registrationRequest);
        }
        #endregion Overridable Methods

        #region Validation Methods
        /// <summary>
        /// Nine digits that are not on the configuration's list of invalid numbers.
        /// </summary>
        private static bool IsTaxNumber(string value, List<string> invalidNumbers)
        {
            // Dashes are not accepted: "123-45-6789" is 11 characters and fails. When the list is
            // null, `null != true` is true, so only the nine-digit format is required.
            return value != null && value.Length == 9 && value.All(char.IsDigit) && invalidNumbers?.Contains(value) != true;
        }

        /// <summary>
        /// A four-digit year from 1900 to this year.
        /// </summary>
        private static bool IsBirthYear(string value)
        {
            // Length 4 plus the range keeps out values like "0999" and future years. The upper
            // bound moves with the device clock's current year.
            return value != null && value.Length == 4 && int.TryParse(value, out var year) && year >= 1900 && year <= DateTime.Now.Year;
        }

        /// <summary>
        /// Sets the error of each individual field; false when one has an error.
        /// </summary>
        private async Task<bool> ValidateIndividualFields()
        {
            // Every field's error is set before any is checked, so all messages appear at once. A
            // blank field gets the "enter" message, and a filled but invalid one gets the "valid"
            // message.
            SSNError = string.IsNullOrWhiteSpace(SSN) ? "Please enter your SSN" : IsValidSSN ? string.Empty : "Please enter a valid SSN";
            BirthYearError = string.IsNullOrWhiteSpace(BirthYear) ? "Please enter your Birth Year" : IsValidBirthYear ? string.Empty : "Please enter a valid Birth Year";
            // The e-mail check is awaited from the base class, which is why this method is async
            // while the trust check is not.
            EmailError = await GetRegistrationEmailError(Email);
            MobileError = GetRegistrationMobileError(Mobile);

            // Picks the first non-blank message in field order. For example, with a valid SSN and
            // a bad birth year, the birth year message wins even if the e-mail is also wrong.
            var firstError = new[] { SSNError, BirthYearError, EmailError, MobileError }.FirstOrDefault(error => !string.IsNullOrWhiteSpace(error));
            // The first error becomes the AccessibilityNext text. With no error it falls back to
            // "Next".
            AccessibilityNext = firstError ?? "Next";
            return firstError == null;
        }

        /// <summary>
        /// Sets the error of each trust field; false when one has an error.
        /// </summary>
        private bool ValidateTrustFields()
        {
            TaxIdError = string.IsNullOrWhiteSpace(TaxId) ? "Please enter the Tax Id" : IsValidTaxId ? string.Empty : "Please enter a valid Tax Id";
            // The policy number gets no format check, only a presence check.
            PolicyNumberError = string.IsNullOrWhiteSpace(PolicyNumber) ? "Please enter the Policy Number" : string.Empty;
            InsuredBirthYearError = string.IsNullOrWhiteSpace(InsuredBirthYear) ? "Please enter the Insured Year of Birth" : IsValidInsuredBirthYear ? string.Empty : "Please enter a valid Birth Year";

            var firstError = new[] { TaxIdError, PolicyNumberError, InsuredBirthYearError }.FirstOrDefault(error => !string.IsNullOrWhiteSpace(error));
            AccessibilityNext = firstError ?? "Next";
            return firstError == null;
        }
        #endregion Validation Methods

        #region Commands
        private ICommand cancelCommand;
        /// <summary>
        /// Created on first use and then reused, as are the other commands.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new Command(async () => await NavigateBackWhenIdle());

        private ICommand nextCommand;
        public ICommand NextCommand => nextCommand ??= new Command<object>(async (parameter) => await ExecuteNextCommand(parameter));

        /// <summary>
        /// Checks the customer with the registration service. An individual whose e-mail and
        /// mobile match the records confirms a code sent to that e-mail and goes on to the
        /// credentials; otherwise the policy number is asked for. A trust goes on to its e-mail and
        /// mobile.
        /// </summary>
        private async Task ExecuteNextCommand(object parameter)
        {
            // Ignores taps while a navigation or another request holds the shared busy flag, so
            // the check is not sent twice.
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                // Fields are validated before the network check, so errors show even when offline.
                var isValid = IsTrustRegistration ? ValidateTrustFields() : await ValidateIndividualFields();
                if (!isValid || !IsNetworkAvailable(true))
                {
                    return;
                }

                AnalyticsService.LogEventsToGoogleAnalytics("Next", "Registration", IsTrustRegistration ? "Registration - Trust" : "Registration - Individual");
                // A trust request reuses the SSN and BirthYear fields for the tax id and the
                // insured's birth year, and adds the trimmed policy number. An individual request
                // carries the trimmed e-mail and the mobile number as produced by
                // TrimSpecialCharacters(true).
                registrationRequest = IsTrustRegistration
                    ? new RegistrationRequest { IsTrustRegistration = true, SSN = TaxId, BirthYear = InsuredBirthYear, PolicyNo = PolicyNumber.Trim() }
                    : new RegistrationRequest { SSN = SSN, BirthYear = BirthYear, Email = Email.Trim(), MobileNo = Mobile.TrimSpecialCharacters(true) };

                var response = await RegistrationHandler.ValidateRegistrationData(registrationRequest, IsTrustRegistration);
                // A missing response, a failure flag or an empty result are all treated the same
                // way. The service's message is mapped through GetRegistrationErrorMessage before
                // it is shown.
                if (response == null || !response.IsSuccess || response.Result == null)
                {
                    ErrorMessage = GetRegistrationErrorMessage(response?.ErrorMessage);
                    DisplayError = true;
                    return;
                }

                IsValidCustomer = true;
                // The party identifier is copied onto the request so that later pages, which
                // receive this object, have it.
                registrationRequest.PartyIdentifier = response.Result.PartyIdentifier;
                // Clears the busy flag before navigating or starting MFA; finally clears it again.
                Navigator.IsBusy = false;
                // The e-mail passcode is used only when an individual's e-mail and mobile both
                // match the records. Trusts, and individuals with any mismatch, go to step 2.
                if (IsTrustRegistration || !response.Result.IsEmailMatch || !response.Result.IsMobileNoMatch)
                {
                    await Navigator.NavigateTo(PageName.RegistrationStep2View, registrationRequest);
                }
                else if (!await StartMFA(ServiceType.Registration, registrationRequest.Email, registrationRequest.Email))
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

        #endregion Commands
    }
}
