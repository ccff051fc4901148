/*
 * Edits the signed-in customer's preferred name, e-mail, mobile and home phones, and mailing
 * address. Init copies the loaded values into two four-slot snapshot arrays and into the bound
 * properties. Each editable setter calls CheckDataModified, which compares normalized current
 * values with the snapshots to drive IsDataModified and the Save button. The update command
 * validates, checks for a pending address change, sends only the changed contacts, then the
 * address, and finally stores the preferred name locally. After each step succeeds, the cached
 * customer and the snapshots are updated. At the end it sends the "UPDATE_CONTACTS" message and
 * navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Edits the preferred name, e-mail, phones and mailing address. Save shows once a field
    /// differs from what was loaded; a saved change tells Preferences ("UPDATE_CONTACTS") and goes
    /// back to it.
    /// </summary>
    public class UpdateContactsViewModel : BaseViewModel
    {
        #region Constants
        private const string INVALID_EMAIL = "Please enter a valid Email ID";
        private const string INVALID_MOBILE = "Please enter a valid Mobile Number";
        private const string INVALID_HOME_PHONE = "Please enter a valid Home Phone Number";
        private const string INVALID_ZIPCODE = "Please enter a valid Zipcode";
        #endregion Constants

        #region Private Members
        private string accessibilitySave;
        private string city;
        private string email;
        private string emailError;
        /// <summary>
        /// True when any policy is a balanced-opportunity policy; this is also part of
        /// HasVariableOrBOPProducts.
        /// </summary>
        private bool hasBOPProducts;
        private bool hasVariableOrBOPProducts;
        private string homePhone;
        private string homePhoneError;
        /// <summary>
        /// Bound to the Save button's visibility; it is recomputed by every editable setter.
        /// </summary>
        private bool isDataModified;
        private bool isIndividualCustomer;
        private string mobilePhone;
        private string phoneError;
        private string preferredName;
        private string state;
        private string streetAddress;
        private FormattedString variableAndBOPMessage;
        private string zipcode;
        private string zipcodeError;
        // The values as loaded, to tell which fields were changed.
        private string[] savedContacts = new string[4];
        /// <summary>
        /// Address snapshot slots in order: street, city, state, zipcode. savedContacts uses the
        /// slots preferred name, e-mail, mobile and home phone, matching CurrentContacts and
        /// CurrentAddress. Both arrays are replaced in Init and updated after each successful save.
        /// </summary>
        private string[] savedAddress = new string[4];
        #endregion Private Members

        #region Properties
        public string AccessibilitySave { get => accessibilitySave; set { accessibilitySave = value; OnPropertyChanged(nameof(AccessibilitySave)); } }
        /// <summary>
        /// Each editable field setter calls CheckDataModified, so a single keystroke can show or
        /// hide Save.
        /// </summary>
        public string City { get => city; set { city = value; OnPropertyChanged(nameof(City)); CheckDataModified(); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); CheckDataModified(); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public bool HasBOPProducts { get => hasBOPProducts; set { hasBOPProducts = value; OnPropertyChanged(nameof(HasBOPProducts)); } }
        public bool HasVariableOrBOPProducts { get => hasVariableOrBOPProducts; set { hasVariableOrBOPProducts = value; OnPropertyChanged(nameof(HasVariableOrBOPProducts)); } }
        public string HomePhone { get => homePhone; set { homePhone = value; OnPropertyChanged(nameof(HomePhone)); CheckDataModified(); } }
        public string HomePhoneError { get => homePhoneError; set { homePhoneError = value; OnPropertyChanged(nameof(HomePhoneError)); } }
        public bool IsDataModified { get => isDataModified; set { isDataModified = value; OnPropertyChanged(nameof(IsDataModified)); } }
        public bool IsIndividualCustomer { get => isIndividualCustomer; set { isIndividualCustomer = value; OnPropertyChanged(nameof(IsIndividualCustomer)); } }
        public string MobilePhone { get => mobilePhone; set { mobilePhone = value; OnPropertyChanged(nameof(MobilePhone)); CheckDataModified(); } }
        public string PhoneError { get => phoneError; set { phoneError = value; OnPropertyChanged(nameof(PhoneError)); } }
        public string PreferredName { get => preferredName; set { preferredName = value; OnPropertyChanged(nameof(PreferredName)); CheckDataModified(); } }
        public string State { get => state; set { state = value; OnPropertyChanged(nameof(State)); CheckDataModified(); } }
        public string StreetAddress { get => streetAddress; set { streetAddress = value; OnPropertyChanged(nameof(StreetAddress)); CheckDataModified(); } }
        public FormattedString VariableAndBOPMessage { get => variableAndBOPMessage; set { variableAndBOPMessage = value; OnPropertyChanged(nameof(VariableAndBOPMessage)); } }
        public string Zipcode { get => zipcode; set { zipcode = value; OnPropertyChanged(nameof(Zipcode)); CheckDataModified(); } }
        public string ZipcodeError { get => zipcodeError; set { zipcodeError = value; OnPropertyChanged(nameof(ZipcodeError)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Fills the fields from the signed-in customer. Owners of balanced-opportunity products
        /// can't change the address here (the view disables it) and see the note that says whom
        /// to call.
        /// </summary>
        public override void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeader = "Edit Contact Details";
                PageHeaderLeftButton = "navigate_back_icon.png";
                AccessibilitySave = "Save";

                var customer = BusinessFacade.Instance.CurrentCustomer;
                if (customer == null)
                {
                    return;
                }

                IsIndividualCustomer = customer.IsIndividualCustomer;
                // The comparison with true turns a null PolicyList into false.
                HasBOPProducts = customer.PolicyList?.Any(p => p.IsBalancedOpportunityPolicy) == true;
                // InterestType is trimmed and upper-cased first, so " v " also counts as variable.
                var hasVariableProducts = customer.PolicyList?.Any(p => p.InterestType?.Trim().ToUpper() == "V") == true;
                HasVariableOrBOPProducts = hasVariableProducts || HasBOPProducts;
                if (HasVariableOrBOPProducts)
                {
                    VariableAndBOPMessage = GetMessageForVariableOrBOP(hasVariableProducts, HasBOPProducts);
                }

                var address = GetAddressBySystemCode();
                // The phones go through the same TrimSpecialCharacters(true) call as
                // CurrentContacts, so the snapshot and the current values are compared in the same
                // form.
                savedContacts = new[]
                {
                    customer.PreferredName?.Trim() ?? string.Empty,
                    GetContactInfo(customer, "EM") ?? string.Empty,
                    (GetContactInfo(customer, "CP") ?? string.Empty).TrimSpecialCharacters(true),
                    (GetContactInfo(customer, "HP") ?? string.Empty).TrimSpecialCharacters(true)
                };
                // A null address gives four empty strings, so an untouched empty form is not
                // marked as modified.
                savedAddress = new[]
                {
                    address?.AddressLine1?.Trim() ?? string.Empty,
                    address?.City?.Trim() ?? string.Empty,
                    address?.State?.Trim() ?? string.Empty,
                    address?.ZipCode?.Trim() ?? string.Empty
                };

                // Each setter runs CheckDataModified while the later fields still hold their old
                // values, so the result can be true partway through. The reset below makes the
                // final state clean.
                PreferredName = savedContacts[0];
                Email = savedContacts[1];
                MobilePhone = savedContacts[2].ToPhoneNumberFormat();
                HomePhone = savedContacts[3].ToPhoneNumberFormat();
                StreetAddress = savedAddress[0];
                City = savedAddress[1];
                State = savedAddress[2];
                Zipcode = savedAddress[3];
                IsDataModified = false;
            }
            catch (Exception ex)
            {
                // On an exception the error is only logged, and the fields may be left partly
                // filled.
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.UpdateContactsView;
            AnalyticsService.LogScreenToGoogleAnalytics("Update Contacts");
        }
        #endregion Overridable Methods

        #region Private Methods
        /// <summary>
        /// The slot order (name, e-mail, mobile, home) must match savedContacts and the
        /// contactTypes array in ExecuteUpdateCommand.
        /// </summary>
        private string[] CurrentContacts() => new[]
        {
            PreferredName?.Trim() ?? string.Empty,
            Email?.Trim() ?? string.Empty,
            (MobilePhone ?? string.Empty).TrimSpecialCharacters(true),
            (HomePhone ?? string.Empty).TrimSpecialCharacters(true)
        };

        private string[] CurrentAddress() => new[]
        {
            StreetAddress?.Trim() ?? string.Empty,
            City?.Trim() ?? string.Empty,
            State?.Trim() ?? string.Empty,
            Zipcode?.Trim() ?? string.Empty
        };

        private void CheckDataModified()
        {
            // SequenceEqual compares the strings in each slot. For example, City "Austin " trims
            // to "Austin", which equals the saved "Austin", so trailing spaces alone do not show
            // Save.
            IsDataModified = !CurrentContacts().SequenceEqual(savedContacts) || !CurrentAddress().SequenceEqual(savedAddress);
        }

        /// <summary>
        /// Sets the field errors: a valid e-mail and a ten-digit mobile are required, a home phone
        /// is checked when given, and a changed address needs a five-digit zipcode.
        /// </summary>
        private bool ValidateFields(bool isAddressModified)
        {
            var contacts = CurrentContacts();
            EmailError = IsEmailAddress(contacts[1]) ? string.Empty : INVALID_EMAIL;
            // The mobile must be exactly ten characters, all digits, after normalization. For
            // example, "5551234567" passes and "555123456" fails.
            PhoneError = contacts[2].Length == 10 && contacts[2].All(char.IsDigit) ? string.Empty : INVALID_MOBILE;
            // An empty home phone is allowed; a non-empty one has the same ten-digit rule as the
            // mobile.
            HomePhoneError = contacts[3].Length == 0 || (contacts[3].Length == 10 && contacts[3].All(char.IsDigit)) ? string.Empty : INVALID_HOME_PHONE;
            // The zipcode is checked only when the address changed, so an old zipcode in another
            // form does not block a contacts-only save. For example, "12345" passes and
            // "12345-6789" fails.
            ZipcodeError = !isAddressModified || Regex.IsMatch(CurrentAddress()[3], @"^\d{5}$") ? string.Empty : INVALID_ZIPCODE;
            // Every error is set before this test, so all failing fields show at once.
            return new[] { EmailError, PhoneError, HomePhoneError, ZipcodeError }.All(string.IsNullOrEmpty);
        }

        private void ShowErrorResponse(string errorMessage)
        {
            // A session timeout gets the authentication error instead of a message popup.
            if (errorMessage == SESSION_TIMEOUT)
            {
                DisplayAuthenticationError = true;
                return;
            }
            // An empty or null message, for example from a null response, falls back to the
            // generic text.
            ErrorMessage = string.IsNullOrWhiteSpace(errorMessage) ? GENERIC_ERROR_MESSAGE : errorMessage;
            DisplayError = true;
        }
        #endregion Private Methods

        #region Commands
        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ??= new Command(async () => await NavigateBackWhenIdle());

        private ICommand updateCommand;
        public ICommand UpdateCommand => updateCommand ??= new Command<object>(async (parameter) => await ExecuteUpdateCommand(parameter));

        /// <summary>
        /// Saves what changed: the e-mail and phones through the contact update, the address
        /// through the address change (refused while an earlier change is still pending), and the
        /// preferred name, which no service takes, on the signed-in customer.
        /// </summary>
        private async Task ExecuteUpdateCommand(object parameter)
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            var contacts = CurrentContacts();
            var address = CurrentAddress();
            // Computed once here; the same flag drives zipcode validation, the pending-request
            // check and the address request.
            var isAddressModified = !address.SequenceEqual(savedAddress);
            if (!ValidateFields(isAddressModified) || !IsNetworkAvailable(true))
            {
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Save", "Update Contacts", "Update Contacts - Save");
            Navigator.IsBusy = IsLoading = true;
            try
            {
                var customer = BusinessFacade.Instance.CurrentCustomer;
                var changes = new List<ContactDetails>();
                // Slot 0 is empty because the preferred name has no contact type; slots 1 to 3
                // line up with CurrentContacts.
                var contactTypes = new[] { string.Empty, "EM", "CP", "HP" };
                // Starts at 1 to skip the preferred name, which is saved separately below.
                for (var i = 1; i < contacts.Length; i++)
                {
                    // A field that was changed to empty is not sent, so its snapshot keeps the old
                    // value.
                    if (contacts[i] != savedContacts[i] && contacts[i].Length > 0)
                    {
                        changes.Add(new ContactDetails { ContactType = contactTypes[i], ContactInfo = contacts[i] });
                    }
                }

                // This runs before any update, so a pending address change stops the contact
                // changes from being saved too.
                if (isAddressModified && await PolicyManagerHandler.CheckChangeAddressRequests(null))
                {
                    ShowErrorResponse($"An address change is already in progress for your account. For assistance, please call us at {SERVICE_PHONE_NUMBER}.");
                    return;
                }

                if (changes.Any())
                {
                    var response = await CustomerManagerHandler.UpdateCustomerContact(new UpdateContactRequest { Contacts = changes });
                    if (response == null || !response.IsSuccess)
                    {
                        ShowErrorResponse(response?.ErrorMessage);
                        return;
                    }

                    // The cached contact list is updated only after the server accepts the
                    // changes.
                    customer.Contacts ??= new List<ContactDetails>();
                    foreach (var change in changes)
                    {
                        // Any contact whose upper-cased type contains the changed type is removed
                        // before the new one is added; contacts with a null type are kept.
                        customer.Contacts.RemoveAll(c => c.ContactType != null && c.ContactType.ToUpper().Contains(change.ContactType));
                        customer.Contacts.Add(change);
                        // Maps the type back to its snapshot slot; for example, "CP" is at index
                        // 2, the mobile slot.
                        savedContacts[Array.IndexOf(contactTypes, change.ContactType)] = change.ContactInfo;
                    }
                }

                if (isAddressModified)
                {
                    // Without a stored address, a new MAILING address with country US is used for
                    // both the request and the cache.
                    var mailingAddress = GetAddressBySystemCode() ?? new CustomerAddress { AddressType = "MAILING", Country = "US" };
                    var request = new UpdateAddressRequest
                    {
                        Addresses = new List<CustomerAddress>
                        {
                            new CustomerAddress
                            {
                                // The type and country come from the existing address; only the
                                // four edited parts are taken from the form.
                                AddressType = mailingAddress.AddressType,
                                AddressLine1 = address[0],
                                City = address[1],
                                State = address[2],
                                ZipCode = address[3],
                                Country = mailingAddress.Country
                            }
                        }
                    };
                    var response = await CustomerManagerHandler.UpdateCustomerAddress(request);
                    if (response == null || !response.IsSuccess)
                    {
                        ShowErrorResponse(response?.ErrorMessage);
                        return;
                    }

                    // The cached address object is changed only after the server accepts the
                    // request.
                    mailingAddress.AddressLine1 = address[0];
                    mailingAddress.City = address[1];
                    mailingAddress.State = address[2];
                    mailingAddress.ZipCode = address[3];
                    customer.Addresses ??= new List<CustomerAddress>();
                    // A new fallback address is added to the customer's list if it is not already
                    // there.
                    if (!customer.Addresses.Contains(mailingAddress))
                    {
                        customer.Addresses.Add(mailingAddress);
                    }
                    // The request history is cached; the next check must see this change.
                    BusinessFacade.Instance.CustomerTransactionsHistory = null;
                    // The current values become the new address snapshot.
                    savedAddress = address;
                }

                // Reached only after every requested update has succeeded; the preferred name is
                // stored only on the cached customer.
                customer.PreferredName = contacts[0];
                savedContacts[0] = contacts[0];
                IsDataModified = false;

                // Sent after the cache is updated, so whoever handles "UPDATE_CONTACTS" reads the
                // saved values.
                WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("UPDATE_CONTACTS", string.Empty));
                // IsBusy is cleared before navigating back; finally clears it again.
                Navigator.IsBusy = false;
                // NavigateBack can return null, so the task is awaited only when one is returned.
                var task = Navigator.NavigateBack();
                if (task != null)
                {
                    await task;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; any steps that had already succeeded stay saved.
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
