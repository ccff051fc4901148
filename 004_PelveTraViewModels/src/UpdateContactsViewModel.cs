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
    /// Edits the preferred name, e-mail, phones and mailing address.
    /// </summary>
    public class UpdateContactsViewModel : BaseViewModel
    {
        #region Private Members
        private string accessibilitySave;
        private string city;
        private string email;
        private string emailError;
        private bool hasBOPProducts;
        private bool hasVariableOrBOPProducts;
        private string homePhone;
        private string homePhoneError;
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
        #endregion Private Members

        #region Properties
        public string AccessibilitySave { get => accessibilitySave; set { accessibilitySave = value; OnPropertyChanged(nameof(AccessibilitySave)); } }
        public string City { get => city; set { city = value; OnPropertyChanged(nameof(City)); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public bool HasBOPProducts { get => hasBOPProducts; set { hasBOPProducts = value; OnPropertyChanged(nameof(HasBOPProducts)); } }
        public bool HasVariableOrBOPProducts { get => hasVariableOrBOPProducts; set { hasVariableOrBOPProducts = value; OnPropertyChanged(nameof(HasVariableOrBOPProducts)); } }
        public string HomePhone { get => homePhone; set { homePhone = value; OnPropertyChanged(nameof(HomePhone)); } }
        public string HomePhoneError { get => homePhoneError; set { homePhoneError = value; OnPropertyChanged(nameof(HomePhoneError)); } }
        public bool IsDataModified { get => isDataModified; set { isDataModified = value; OnPropertyChanged(nameof(IsDataModified)); } }
        public bool IsIndividualCustomer { get => isIndividualCustomer; set { isIndividualCustomer = value; OnPropertyChanged(nameof(IsIndividualCustomer)); } }
        public string MobilePhone { get => mobilePhone; set { mobilePhone = value; OnPropertyChanged(nameof(MobilePhone)); } }
        public string PhoneError { get => phoneError; set { phoneError = value; OnPropertyChanged(nameof(PhoneError)); } }
        public string PreferredName { get => preferredName; set { preferredName = value; OnPropertyChanged(nameof(PreferredName)); } }
        public string State { get => state; set { state = value; OnPropertyChanged(nameof(State)); } }
        public string StreetAddress { get => streetAddress; set { streetAddress = value; OnPropertyChanged(nameof(StreetAddress)); } }
        public FormattedString VariableAndBOPMessage { get => variableAndBOPMessage; set { variableAndBOPMessage = value; OnPropertyChanged(nameof(VariableAndBOPMessage)); } }
        public string Zipcode { get => zipcode; set { zipcode = value; OnPropertyChanged(nameof(Zipcode)); } }
        public string ZipcodeError { get => zipcodeError; set { zipcodeError = value; OnPropertyChanged(nameof(ZipcodeError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.UpdateContactsView;
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        });

        private ICommand updateCommand;
        public ICommand UpdateCommand => updateCommand ??= new Command<object>(async (parameter) => await ExecuteUpdateCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 12 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteUpdateCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
