/*
 * Runs the second registration step, which branches on the trust flag of the incoming
 * RegistrationRequest. For a trust, Next validates the trust's e-mail and mobile, stores them on
 * the request and goes straight to the username page. Otherwise, Next requires a policy number and
 * sends the request with it to RegistrationHandler.ValidateRegistrationData. When a result comes
 * back, it stores the returned party identifier and opens the contacts page. The same request
 * object travels through each page and collects its answers, and Navigator.IsBusy blocks a second
 * Next while one is running.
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
    /// The second registration step: the policy number, and the e-mail and mobile of a trust.
    /// </summary>
    public class RegistrationStep2ViewModel : BaseViewModel
    {
        #region Private Members
        private string emailError;
        private bool isPolicyNumberMatched;
        private bool isTrustRegistration;
        private bool isValidTrustMobile;
        private string policyNumber;
        private string policyNumberError;
        private string trustEmail;
        private string trustMobile;
        private string trustMobileError;
        private RegistrationRequest registrationRequest;
        #endregion Private Members

        #region Properties
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        /// <summary>
        /// Reset to false at the start of each policy attempt, and set true only once the service
        /// returns a result.
        /// </summary>
        public bool IsPolicyNumberMatched { get => isPolicyNumberMatched; set { isPolicyNumberMatched = value; OnPropertyChanged(nameof(IsPolicyNumberMatched)); } }
        /// <summary>
        /// Copied once from the request in Init; ExecuteNextCommand branches on it.
        /// </summary>
        public bool IsTrustRegistration { get => isTrustRegistration; set { isTrustRegistration = value; OnPropertyChanged(nameof(IsTrustRegistration)); } }
        public bool IsValidTrustMobile { get => isValidTrustMobile; set { isValidTrustMobile = value; OnPropertyChanged(nameof(IsValidTrustMobile)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public string PolicyNumberError { get => policyNumberError; set { policyNumberError = value; OnPropertyChanged(nameof(PolicyNumberError)); } }
        public string TrustEmail { get => trustEmail; set { trustEmail = value; OnPropertyChanged(nameof(TrustEmail)); } }
        /// <summary>
        /// True only when the value holds exactly 10 digits. For example, "12 3456 7890" passes and
        /// a null value gives false.
        /// </summary>
        public string TrustMobile { get => trustMobile; set { trustMobile = value; OnPropertyChanged(nameof(TrustMobile)); IsValidMobile = value?.Count(char.IsDigit) == 10; } }
        public string TrustMobileError { get => trustMobileError; set { trustMobileError = value; OnPropertyChanged(nameof(TrustMobileError)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Args: the RegistrationRequest of the first step, whose trust flag picks the fields shown.
        /// </summary>
        public override void Init(params object[] args)
        {
            base.Init(args);
            // A missing argument, or one of another type, leaves null here, and the next line
            // falls back to an empty request. An empty request is treated as a non-trust
            // registration.
            registrationRequest = args.HasValidItem() ? args[0] as RegistrationRequest : null;
            registrationRequest ??= new RegistrationRequest();
            IsTrustRegistration = registrationRequest.IsTrustRegistration;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RegistrationStep2View;
            AnalyticsService.LogScreenToGoogleAnalytics("Registration Step 2");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ??= new Command(async () => await NavigateBackWhenIdle());

        private ICommand nextCommand;
        public ICommand NextCommand => nextCommand ??= new Command<object>(async (parameter) => await ExecuteNextCommand(parameter));

        /// <summary>
        /// A trust gives the e-mail and mobile of its account and goes on to the credentials. An
        /// individual whose contacts did not match the records proves the ownership with a policy
        /// number, then gives the contacts of the account.
        /// </summary>
        private async Task ExecuteNextCommand(object parameter)
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                if (IsTrustRegistration)
                {
                    // Both trust fields are always checked, so both errors can show together.
                    EmailError = await GetRegistrationEmailError(TrustEmail);
                    TrustMobileError = GetRegistrationMobileError(TrustMobile);
                    IsValidTrustMobile = string.IsNullOrWhiteSpace(TrustMobileError);
                    // Announces the e-mail error before the mobile error, and "Next" when both are
                    // valid.
                    AccessibilityNext = !string.IsNullOrWhiteSpace(EmailError) ? EmailError : !IsValidTrustMobile ? TrustMobileError : "Next";
                    if (!string.IsNullOrWhiteSpace(EmailError) || !IsValidTrustMobile)
                    {
                        return;
                    }

                    registrationRequest.Email = TrustEmail.Trim();
                    registrationRequest.MobileNo = TrustMobile.TrimSpecialCharacters(true);
                    Navigator.IsBusy = false;
                    await Navigator.NavigateTo(PageName.RegisterUserView, registrationRequest);
                    // A trust never reaches the policy-number check below.
                    return;
                }

                IsPolicyNumberMatched = false;
                // Only emptiness is checked here; whether the number is valid is decided by the
                // service.
                PolicyNumberError = string.IsNullOrWhiteSpace(PolicyNumber) ? "Please enter the Policy Number" : string.Empty;
                if (!string.IsNullOrWhiteSpace(PolicyNumberError))
                {
                    AccessibilityNext = PolicyNumberError;
                    return;
                }

                // The network is checked after the local check, so an empty field is reported even
                // when offline.
                if (!IsNetworkAvailable(true))
                {
                    return;
                }

                // Stored on the request before the call, so the service receives the trimmed
                // number together with the details gathered in the first step.
                registrationRequest.PolicyNo = PolicyNumber.Trim();
                var response = await RegistrationHandler.ValidateRegistrationData(registrationRequest, true);
                // A success without a Result also counts as a failure, because the party
                // identifier below is read from it.
                if (response == null || !response.IsSuccess || response.Result == null)
                {
                    // GetRegistrationErrorMessage receives the service's message, or null when
                    // there was no response.
                    ErrorMessage = GetRegistrationErrorMessage(response?.ErrorMessage);
                    DisplayError = true;
                    return;
                }

                IsPolicyNumberMatched = true;
                // The identifier travels with the request to the contacts page and later steps.
                registrationRequest.PartyIdentifier = response.Result.PartyIdentifier;
                Navigator.IsBusy = false;
                await Navigator.NavigateTo(PageName.RegistrationContactsView, registrationRequest);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Always clears both flags, including after a validation failure or an exception.
                Navigator.IsBusy = IsLoading = false;
            }
        }

        #endregion Commands
    }
}
