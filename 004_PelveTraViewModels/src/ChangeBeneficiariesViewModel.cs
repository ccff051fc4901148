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
    /// Adds, edits and removes a policy's primary and contingent beneficiaries, signs and submits the change.
    /// </summary>
    public class ChangeBeneficiariesViewModel : BaseViewModel
    {
        #region Private Members
        private string addEditTitle;
        private string address;
        private string addressError;
        private string allocation;
        private string allocationError;
        private string authorizingSignatureDate;
        private string authorizingSignatureName;
        private string authorizingStepImage;
        private string beneficiaryTypeError;
        private List<object> beneficiaryTypeList;
        private string birthDate;
        private string birthDateError;
        private string city;
        private string cityError;
        private string confirmationNumber;
        private List<object> contingentBeneficiaryList;
        private string email;
        private string emailError;
        private bool errorText;
        private string firstname;
        private string firstnameError;
        private string homePhone;
        private string homePhoneError;
        private bool isAddEditPageVisible;
        private bool isChangeBeneficiariesStep1Visible;
        private bool isChangeBeneficiariesStep2Visible;
        private bool isChangeBeneficiariesStep3Visible;
        private bool isChangeBeneficiariesSuccessPopupVisible;
        private bool isContactInfoVisible;
        private bool isContingentBeneficiaryListVisible;
        private bool isDisclosureErrorVisible;
        private bool isEdit;
        private bool isRemoveBeneficiaryAlertVisible;
        private bool isTotalAllocationAlertVisible;
        private string lastname;
        private string lastnameError;
        private string mobilePhone;
        private string mobilePhoneError;
        private string phone;
        private string phoneError;
        private string policyNumber;
        private List<object> primaryBeneficiaryList;
        private string relationshipError;
        private List<object> relationshipList;
        private string sSN;
        private string sSNError;
        private string stateError;
        private List<object> stateList;
        private string step1Image;
        private decimal totalAllocation;
        private Color totalAllocationColor;
        private List<object> updatedContingentSummaryList;
        private List<object> updatedPrimarySummaryList;
        private string zipCode;
        private string zipCodeError;
        #endregion Private Members

        #region Properties
        public string AddEditTitle { get => addEditTitle; set { addEditTitle = value; OnPropertyChanged(nameof(AddEditTitle)); } }
        public string Address { get => address; set { address = value; OnPropertyChanged(nameof(Address)); } }
        public string AddressError { get => addressError; set { addressError = value; OnPropertyChanged(nameof(AddressError)); } }
        public string Allocation { get => allocation; set { allocation = value; OnPropertyChanged(nameof(Allocation)); } }
        public string AllocationError { get => allocationError; set { allocationError = value; OnPropertyChanged(nameof(AllocationError)); } }
        public string AuthorizingSignatureDate { get => authorizingSignatureDate; set { authorizingSignatureDate = value; OnPropertyChanged(nameof(AuthorizingSignatureDate)); } }
        public string AuthorizingSignatureName { get => authorizingSignatureName; set { authorizingSignatureName = value; OnPropertyChanged(nameof(AuthorizingSignatureName)); } }
        public string AuthorizingStepImage { get => authorizingStepImage; set { authorizingStepImage = value; OnPropertyChanged(nameof(AuthorizingStepImage)); } }
        public string BeneficiaryTypeError { get => beneficiaryTypeError; set { beneficiaryTypeError = value; OnPropertyChanged(nameof(BeneficiaryTypeError)); } }
        public List<object> BeneficiaryTypeList { get => beneficiaryTypeList; set { beneficiaryTypeList = value; OnPropertyChanged(nameof(BeneficiaryTypeList)); } }
        public string BirthDate { get => birthDate; set { birthDate = value; OnPropertyChanged(nameof(BirthDate)); } }
        public string BirthDateError { get => birthDateError; set { birthDateError = value; OnPropertyChanged(nameof(BirthDateError)); } }
        public string City { get => city; set { city = value; OnPropertyChanged(nameof(City)); } }
        public string CityError { get => cityError; set { cityError = value; OnPropertyChanged(nameof(CityError)); } }
        public string ConfirmationNumber { get => confirmationNumber; set { confirmationNumber = value; OnPropertyChanged(nameof(ConfirmationNumber)); } }
        public List<object> ContingentBeneficiaryList { get => contingentBeneficiaryList; set { contingentBeneficiaryList = value; OnPropertyChanged(nameof(ContingentBeneficiaryList)); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public bool ErrorText { get => errorText; set { errorText = value; OnPropertyChanged(nameof(ErrorText)); } }
        public string Firstname { get => firstname; set { firstname = value; OnPropertyChanged(nameof(Firstname)); } }
        public string FirstnameError { get => firstnameError; set { firstnameError = value; OnPropertyChanged(nameof(FirstnameError)); } }
        public string HomePhone { get => homePhone; set { homePhone = value; OnPropertyChanged(nameof(HomePhone)); } }
        public string HomePhoneError { get => homePhoneError; set { homePhoneError = value; OnPropertyChanged(nameof(HomePhoneError)); } }
        public bool IsAddEditPageVisible { get => isAddEditPageVisible; set { isAddEditPageVisible = value; OnPropertyChanged(nameof(IsAddEditPageVisible)); } }
        public bool IsChangeBeneficiariesStep1Visible { get => isChangeBeneficiariesStep1Visible; set { isChangeBeneficiariesStep1Visible = value; OnPropertyChanged(nameof(IsChangeBeneficiariesStep1Visible)); } }
        public bool IsChangeBeneficiariesStep2Visible { get => isChangeBeneficiariesStep2Visible; set { isChangeBeneficiariesStep2Visible = value; OnPropertyChanged(nameof(IsChangeBeneficiariesStep2Visible)); } }
        public bool IsChangeBeneficiariesStep3Visible { get => isChangeBeneficiariesStep3Visible; set { isChangeBeneficiariesStep3Visible = value; OnPropertyChanged(nameof(IsChangeBeneficiariesStep3Visible)); } }
        public bool IsChangeBeneficiariesSuccessPopupVisible { get => isChangeBeneficiariesSuccessPopupVisible; set { isChangeBeneficiariesSuccessPopupVisible = value; OnPropertyChanged(nameof(IsChangeBeneficiariesSuccessPopupVisible)); } }
        public bool IsContactInfoVisible { get => isContactInfoVisible; set { isContactInfoVisible = value; OnPropertyChanged(nameof(IsContactInfoVisible)); } }
        public bool IsContingentBeneficiaryListVisible { get => isContingentBeneficiaryListVisible; set { isContingentBeneficiaryListVisible = value; OnPropertyChanged(nameof(IsContingentBeneficiaryListVisible)); } }
        public bool IsDisclosureErrorVisible { get => isDisclosureErrorVisible; set { isDisclosureErrorVisible = value; OnPropertyChanged(nameof(IsDisclosureErrorVisible)); } }
        public bool IsEdit { get => isEdit; set { isEdit = value; OnPropertyChanged(nameof(IsEdit)); } }
        public bool IsRemoveBeneficiaryAlertVisible { get => isRemoveBeneficiaryAlertVisible; set { isRemoveBeneficiaryAlertVisible = value; OnPropertyChanged(nameof(IsRemoveBeneficiaryAlertVisible)); } }
        public bool IsTotalAllocationAlertVisible { get => isTotalAllocationAlertVisible; set { isTotalAllocationAlertVisible = value; OnPropertyChanged(nameof(IsTotalAllocationAlertVisible)); } }
        public string Lastname { get => lastname; set { lastname = value; OnPropertyChanged(nameof(Lastname)); } }
        public string LastnameError { get => lastnameError; set { lastnameError = value; OnPropertyChanged(nameof(LastnameError)); } }
        public string MobilePhone { get => mobilePhone; set { mobilePhone = value; OnPropertyChanged(nameof(MobilePhone)); } }
        public string MobilePhoneError { get => mobilePhoneError; set { mobilePhoneError = value; OnPropertyChanged(nameof(MobilePhoneError)); } }
        public string Phone { get => phone; set { phone = value; OnPropertyChanged(nameof(Phone)); } }
        public string PhoneError { get => phoneError; set { phoneError = value; OnPropertyChanged(nameof(PhoneError)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public List<object> PrimaryBeneficiaryList { get => primaryBeneficiaryList; set { primaryBeneficiaryList = value; OnPropertyChanged(nameof(PrimaryBeneficiaryList)); } }
        public string RelationshipError { get => relationshipError; set { relationshipError = value; OnPropertyChanged(nameof(RelationshipError)); } }
        public List<object> RelationshipList { get => relationshipList; set { relationshipList = value; OnPropertyChanged(nameof(RelationshipList)); } }
        public string SSN { get => sSN; set { sSN = value; OnPropertyChanged(nameof(SSN)); } }
        public string SSNError { get => sSNError; set { sSNError = value; OnPropertyChanged(nameof(SSNError)); } }
        public string StateError { get => stateError; set { stateError = value; OnPropertyChanged(nameof(StateError)); } }
        public List<object> StateList { get => stateList; set { stateList = value; OnPropertyChanged(nameof(StateList)); } }
        public string Step1Image { get => step1Image; set { step1Image = value; OnPropertyChanged(nameof(Step1Image)); } }
        public decimal TotalAllocation { get => totalAllocation; set { totalAllocation = value; OnPropertyChanged(nameof(TotalAllocation)); } }
        public Color TotalAllocationColor { get => totalAllocationColor; set { totalAllocationColor = value; OnPropertyChanged(nameof(TotalAllocationColor)); } }
        public List<object> UpdatedContingentSummaryList { get => updatedContingentSummaryList; set { updatedContingentSummaryList = value; OnPropertyChanged(nameof(UpdatedContingentSummaryList)); } }
        public List<object> UpdatedPrimarySummaryList { get => updatedPrimarySummaryList; set { updatedPrimarySummaryList = value; OnPropertyChanged(nameof(UpdatedPrimarySummaryList)); } }
        public string ZipCode { get => zipCode; set { zipCode = value; OnPropertyChanged(nameof(ZipCode)); } }
        public string ZipCodeError { get => zipCodeError; set { zipCodeError = value; OnPropertyChanged(nameof(ZipCodeError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ChangeBeneficiariesView;
        }
        #endregion Overridable Methods

        #region Beneficiary Methods
        private ICommand addEditBeneficairyCommand;
        /// <summary>
        /// Parameter: { "Add", null } or { "Edit", the beneficiary's allocation item }.
        /// </summary>
        public ICommand AddEditBeneficairyCommand => addEditBeneficairyCommand ??= new Command<object>(async (parameter) => await ExecuteAddEditBeneficairyCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteAddEditBeneficairyCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        public void SetTotalAllocation()
        {
        }
        #endregion Beneficiary Methods

        #region Commands
        private ICommand authorizingStepContinueCommand;
        public ICommand AuthorizingStepContinueCommand => authorizingStepContinueCommand ??= new Command<object>(async (parameter) => await ExecuteAuthorizingStepContinueCommand(parameter));

        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        });

        private ICommand closeSuccessPopupCommand;
        public ICommand CloseSuccessPopupCommand => closeSuccessPopupCommand ??= new Command<object>(async (parameter) => await ExecuteCloseSuccessPopupCommand(parameter));

        private ICommand deleteBeneficiaryCommand;
        public ICommand DeleteBeneficiaryCommand => deleteBeneficiaryCommand ??= new Command<object>(async (parameter) => await ExecuteDeleteBeneficiaryCommand(parameter));

        private ICommand removeCancelCommand;
        public ICommand RemoveCancelCommand => removeCancelCommand ??= new Command<object>(async (parameter) => await ExecuteRemoveCancelCommand(parameter));

        private ICommand removeContinueCommand;
        public ICommand RemoveContinueCommand => removeContinueCommand ??= new Command<object>(async (parameter) => await ExecuteRemoveContinueCommand(parameter));

        private ICommand saveCommand;
        public ICommand SaveCommand => saveCommand ??= new Command<object>(async (parameter) => await ExecuteSaveCommand(parameter));

        private ICommand selfServiceCancelCommand;
        public ICommand SelfServiceCancelCommand => selfServiceCancelCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        });

        private ICommand step1ContinueCommand;
        public ICommand Step1ContinueCommand => step1ContinueCommand ??= new Command<object>(async (parameter) => await ExecuteStep1ContinueCommand(parameter));

        private ICommand submitCommand;
        public ICommand SubmitCommand => submitCommand ??= new Command<object>(async (parameter) => await ExecuteSubmitCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteAuthorizingStepContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCloseSuccessPopupCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteDeleteBeneficiaryCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteRemoveCancelCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteRemoveContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteSaveCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteStep1ContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 9 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteSubmitCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
