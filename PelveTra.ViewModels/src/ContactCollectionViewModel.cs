/*
 * Gets the signed-in customer's e-mail address and mobile number, checks them, and saves any
 * changes before the app continues. Init loads the contacts the account already has and keeps them
 * as the saved values. The Email and Mobile setters recheck the format on every change.
 * CloseCommand then logs out, or shows the field errors, or sends only the changed contacts and
 * updates the cached customer record before navigating on. Navigator.IsBusy is the guard shared by
 * every step, so a second tap during a request is ignored.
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
    /// Asks for the e-mail address or mobile number that the account lacks before the user enters
    /// the app. Submit saves them and goes on; Cancel logs out.
    /// </summary>
    public class ContactCollectionViewModel : BaseViewModel
    {
        #region Constants
        private const string INVALID_EMAIL = "Please enter a valid Email ID";
        private const string INVALID_MOBILE = "Please enter a valid Mobile Number";
        #endregion Constants

        #region Private Members
        private string email;
        private string emailError;
        private string mobile;
        private string mobileError;
        /// <summary>
        /// Contacts the account held at Init, never null after Init; Submit compares the entries
        /// against these so it sends only what changed.
        /// </summary>
        private string savedEmail;
        private string savedMobile;
        #endregion Private Members

        #region Properties
        /// <summary>
        /// Setting it checks the address format (IsValidEmail, shown as the entry's tick).
        /// </summary>
        public string Email
        {
            get => email;
            set
            {
                email = value;
                OnPropertyChanged(nameof(Email));
                // Both flags take the same format check, so a typed address counts as valid and
                // available as soon as it is well formed.
                IsEmailAvailableForRegistration = IsValidEmail = IsEmailAddress(value);
            }
        }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        /// <summary>
        /// Setting it checks for a ten-digit number (IsValidMobile).
        /// </summary>
        public string Mobile
        {
            get => mobile;
            set
            {
                mobile = value;
                OnPropertyChanged(nameof(Mobile));
                // The text left after TrimSpecialCharacters must be exactly ten characters, all
                // digits; if trimming leaves "12345", the check fails on length, and blank or null
                // input fails before trimming.
                IsValidMobile = !string.IsNullOrWhiteSpace(value) && value.TrimSpecialCharacters().Length == 10 && value.TrimSpecialCharacters().All(char.IsDigit);
            }
        }
        public string MobileError { get => mobileError; set { mobileError = value; OnPropertyChanged(nameof(MobileError)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Fills whichever of the two the account already has.
        /// </summary>
        public override void Init(params object[] args)
        {
            base.Init(args);
            var customer = BusinessFacade.Instance.CurrentCustomer;
            // A missing contact becomes an empty string, so the Trim and TrimSpecialCharacters
            // comparisons at Submit never meet null.
            savedEmail = GetContactInfo(customer, "EM") ?? string.Empty;
            savedMobile = GetContactInfo(customer, "CP") ?? string.Empty;
            Email = savedEmail;
            // The mobile is shown formatted, but Submit compares both sides after
            // TrimSpecialCharacters, so formatting alone is not sent as a change.
            Mobile = savedMobile.ToPhoneNumberFormat();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ContactCollectionView;
            AnalyticsService.LogScreenToGoogleAnalytics("Contact Collection");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand closeCommand;
        /// <summary>
        /// "SUBMIT" saves the contacts and goes on into the app; no parameter (Cancel) logs out.
        /// </summary>
        public ICommand CloseCommand => closeCommand ??= new Command<object>(async (parameter) => await ExecuteCloseCommand(parameter));

        private async Task ExecuteCloseCommand(object parameter)
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            // Any parameter other than "SUBMIT", including null, is treated as Cancel and ends the
            // session.
            if (parameter?.ToString() != "SUBMIT")
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Cancel", "Contact Collection", "Contact Collection - Cancel");
                Logout();
                return;
            }

            // Both errors are set before the check, so the user sees every invalid field at once
            // rather than one at a time.
            EmailError = IsValidEmail ? string.Empty : INVALID_EMAIL;
            MobileError = IsValidMobile ? string.Empty : INVALID_MOBILE;
            if (!IsValidEmail || !IsValidMobile)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                var changes = new List<ContactDetails>();
                if (Email.Trim() != savedEmail)
                {
                    changes.Add(new ContactDetails { ContactType = "EM", ContactInfo = Email.Trim() });
                }
                // An example: if the account had no mobile and the user typed one, only a "CP"
                // entry is sent, and the unchanged e-mail is left out.
                if (Mobile.TrimSpecialCharacters() != savedMobile.TrimSpecialCharacters())
                {
                    changes.Add(new ContactDetails { ContactType = "CP", ContactInfo = Mobile.TrimSpecialCharacters() });
                }

                // With nothing changed there is no server call, and the code goes straight to the
                // landing page.
                if (changes.Any())
                {
                    var response = await CustomerManagerHandler.UpdateCustomerContact(new UpdateContactRequest { Contacts = changes });
                    if (response == null || !response.IsSuccess)
                    {
                        // A session timeout raises the authentication error instead of the generic
                        // message; either way the return keeps the user on this page, and finally
                        // clears the busy flags.
                        if (response?.ErrorMessage == SESSION_TIMEOUT)
                        {
                            DisplayAuthenticationError = true;
                        }
                        else
                        {
                            ErrorMessage = response?.ErrorMessage;
                            DisplayError = true;
                        }
                        return;
                    }

                    // The account's record now holds the new contacts, so the landing check passes.
                    var customer = BusinessFacade.Instance.CurrentCustomer;
                    // The cached record may have no contact list yet, so one is created before it
                    // is patched.
                    customer.Contacts ??= new List<ContactDetails>();
                    foreach (var change in changes)
                    {
                        // Entries whose upper-cased type contains the changed code are removed
                        // before the new entry is added, so the record holds one current entry of
                        // that type.
                        customer.Contacts.RemoveAll(c => c.ContactType != null && c.ContactType.ToUpper().Contains(change.ContactType));
                        customer.Contacts.Add(change);
                    }
                }

                AnalyticsService.LogEventsToGoogleAnalytics("Submit", "Contact Collection", "Contact Collection - Submit");
                // The busy flag is cleared before the landing navigation is awaited, not only in
                // finally, so it is already false while the navigation runs.
                Navigator.IsBusy = false;
                await NavigateToUserAccountLanding();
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
