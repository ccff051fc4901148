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
        #endregion Private Members

        #region Properties
        public string AccessibilitySave { get => accessibilitySave; set { accessibilitySave = value; OnPropertyChanged(nameof(AccessibilitySave)); } }
        public string BirthYear { get => birthYear; set { birthYear = value; OnPropertyChanged(nameof(BirthYear)); } }
        public string BirthYearError { get => birthYearError; set { birthYearError = value; OnPropertyChanged(nameof(BirthYearError)); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string InsuredBirthYear { get => insuredBirthYear; set { insuredBirthYear = value; OnPropertyChanged(nameof(InsuredBirthYear)); } }
        public string InsuredBirthYearError { get => insuredBirthYearError; set { insuredBirthYearError = value; OnPropertyChanged(nameof(InsuredBirthYearError)); } }
        public bool IsTrustRegistration { get => isTrustRegistration; set { isTrustRegistration = value; OnPropertyChanged(nameof(IsTrustRegistration)); } }
        public bool IsValidBirthYear { get => isValidBirthYear; set { isValidBirthYear = value; OnPropertyChanged(nameof(IsValidBirthYear)); } }
        public bool IsValidCustomer { get => isValidCustomer; set { isValidCustomer = value; OnPropertyChanged(nameof(IsValidCustomer)); } }
        public bool IsValidInsuredBirthYear { get => isValidInsuredBirthYear; set { isValidInsuredBirthYear = value; OnPropertyChanged(nameof(IsValidInsuredBirthYear)); } }
        public bool IsValidSSN { get => isValidSSN; set { isValidSSN = value; OnPropertyChanged(nameof(IsValidSSN)); } }
        public bool IsValidTaxId { get => isValidTaxId; set { isValidTaxId = value; OnPropertyChanged(nameof(IsValidTaxId)); } }
        public string Mobile { get => mobile; set { mobile = value; OnPropertyChanged(nameof(Mobile)); } }
        public string MobileError { get => mobileError; set { mobileError = value; OnPropertyChanged(nameof(MobileError)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public string PolicyNumberError { get => policyNumberError; set { policyNumberError = value; OnPropertyChanged(nameof(PolicyNumberError)); } }
        public string SSN { get => sSN; set { sSN = value; OnPropertyChanged(nameof(SSN)); } }
        public string SSNError { get => sSNError; set { sSNError = value; OnPropertyChanged(nameof(SSNError)); } }
        public string TaxId { get => taxId; set { taxId = value; OnPropertyChanged(nameof(TaxId)); } }
        public string TaxIdError { get => taxIdError; set { taxIdError = value; OnPropertyChanged(nameof(TaxIdError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RegistrationView;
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

        private ICommand nextCommand;
        public ICommand NextCommand => nextCommand ??= new Command<object>(async (parameter) => await ExecuteNextCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteNextCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
