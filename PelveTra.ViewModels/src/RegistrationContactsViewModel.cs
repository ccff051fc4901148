/*
 * Lets the user confirm or change the e-mail address and mobile number held in the
 * RegistrationRequest before choosing credentials. Init copies the request's contacts into the
 * bound fields and formats the mobile for display. Next validates both fields and writes the
 * trimmed e-mail and the stripped mobile back into the same request. It then passes that request
 * on to the username page. Navigator.IsBusy stops Next and the login link from running while a
 * check is in progress.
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
    /// The registration step for the contact details of the new account.
    /// </summary>
    public class RegistrationContactsViewModel : BaseViewModel
    {
        #region Private Members
        private string emailError;
        private string emailId;
        private bool isValidMobileNumber;
        private string mobileError;
        private string mobileNumber;
        private RegistrationRequest registrationRequest;
        #endregion Private Members

        #region Properties
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string EmailId { get => emailId; set { emailId = value; OnPropertyChanged(nameof(EmailId)); } }
        public bool IsValidMobileNumber { get => isValidMobileNumber; set { isValidMobileNumber = value; OnPropertyChanged(nameof(IsValidMobileNumber)); } }
        public string MobileError { get => mobileError; set { mobileError = value; OnPropertyChanged(nameof(MobileError)); } }
        /// <summary>
        /// Every assignment recounts the digits. IsValidMobile is true only for exactly 10 digits,
        /// whatever separators are used: "12 3456 7890" passes and "123 456" fails. A null value
        /// gives false.
        /// </summary>
        public string MobileNumber { get => mobileNumber; set { mobileNumber = value; OnPropertyChanged(nameof(MobileNumber)); IsValidMobile = value?.Count(char.IsDigit) == 10; } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Args: the verified RegistrationRequest; the contacts given in the first step are shown
        /// to be confirmed or changed.
        /// </summary>
        public override void Init(params object[] args)
        {
            base.Init(args);
            // A missing argument, or one of another type, leaves null here, and the next line
            // falls back to an empty request.
            registrationRequest = args.HasValidItem() ? args[0] as RegistrationRequest : null;
            registrationRequest ??= new RegistrationRequest();
            EmailId = registrationRequest.Email;
            // The stored number is shown formatted; ExecuteNextCommand strips the formatting again
            // before saving.
            MobileNumber = registrationRequest.MobileNo.ToPhoneNumberFormat();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RegistrationContactsView;
            AnalyticsService.LogScreenToGoogleAnalytics("Registration Contacts");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand navigateToLoginCommand;
        public ICommand NavigateToLoginCommand => navigateToLoginCommand ??= new Command(async () =>
        {
            // Ignored while Next is running, so the page cannot be left in the middle of a check.
            if (Navigator.IsBusy) return;
            await Navigator.NavigateTo(PageName.LoginView);
        });

        private ICommand nextCommand;
        public ICommand NextCommand => nextCommand ??= new Command<object>(async (parameter) => await ExecuteNextCommand(parameter));

        /// <summary>
        /// Keeps the account's e-mail and mobile and goes on to the credentials.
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
                // Both fields are always checked, even when the e-mail already fails, so both
                // errors can show at once.
                EmailError = await GetRegistrationEmailError(EmailId);
                MobileError = GetRegistrationMobileError(MobileNumber);
                IsValidMobileNumber = string.IsNullOrWhiteSpace(MobileError);
                // Announces the e-mail error first, then the mobile error, and "Next" when both
                // fields are valid.
                AccessibilityNext = !string.IsNullOrWhiteSpace(EmailError) ? EmailError : !IsValidMobileNumber ? MobileError : "Next";
                if (!string.IsNullOrWhiteSpace(EmailError) || !IsValidMobileNumber)
                {
                    return;
                }

                registrationRequest.Email = EmailId.Trim();
                // The same request object is updated, so the values are carried to the next page;
                // the mobile is saved without the display formatting added in Init.
                registrationRequest.MobileNo = MobileNumber.TrimSpecialCharacters(true);
                // The busy flag is released before navigating, and the finally block clears both
                // flags once navigation returns.
                Navigator.IsBusy = false;
                await Navigator.NavigateTo(PageName.RegisterUserView, registrationRequest);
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
