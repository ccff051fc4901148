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
    /// Enters a payment (amount, date, bank, optional recurring schedule) or sets up and edits an automatic payment.
    /// </summary>
    public class ProcessPaymentViewModel : BaseViewModel
    {
        #region Private Members
        private string accountNumberError;
        private string accountTypeError;
        private List<object> accountTypeList;
        private FormattedString accountTypeText;
        private FormattedString bankDetails;
        private string bankVerificationError;
        private bool canChangePaymentDate;
        private bool canChoosePaymentFrequency;
        private bool canSkipBankUpdate;
        private PaymentInfo currentPaymentInfo;
        private bool hasReturnedPayment;
        private string invalidError;
        private bool isAddBankLayoutVisible;
        private bool isAnnuityLoanPaymentViewVisible;
        private bool isBankErrorPopupVisible;
        private bool isBankVerificationErrorVisible;
        private bool isEFTAdditionalAmountViewVisible;
        private bool isEditBankLayoutVisible;
        private bool isInvalidErrorVisible;
        private bool isLapseWarningVisible;
        private bool isMECWarningPopupVisible;
        private bool isOptedForRecurringPayment;
        private bool isRecurringSetupAllowed;
        private bool isSchedulePaymentViewVisible;
        private FormattedString lapseWarningMessage1;
        private FormattedString lapseWarningMessage2;
        private FormattedString mECWarningMessageText1;
        private FormattedString mECWarningMessageText2;
        private string paymentFrequency;
        private List<object> paymentFrequencyList;
        private string reTypeAccountNumberError;
        private FormattedString recurringPaymentMessage;
        private string returnedPaymentType;
        private string routingNumberError;
        #endregion Private Members

        #region Properties
        public string AccountNumberError { get => accountNumberError; set { accountNumberError = value; OnPropertyChanged(nameof(AccountNumberError)); } }
        public string AccountTypeError { get => accountTypeError; set { accountTypeError = value; OnPropertyChanged(nameof(AccountTypeError)); } }
        public List<object> AccountTypeList { get => accountTypeList; set { accountTypeList = value; OnPropertyChanged(nameof(AccountTypeList)); } }
        public FormattedString AccountTypeText { get => accountTypeText; set { accountTypeText = value; OnPropertyChanged(nameof(AccountTypeText)); } }
        public FormattedString BankDetails { get => bankDetails; set { bankDetails = value; OnPropertyChanged(nameof(BankDetails)); } }
        public string BankVerificationError { get => bankVerificationError; set { bankVerificationError = value; OnPropertyChanged(nameof(BankVerificationError)); } }
        public bool CanChangePaymentDate { get => canChangePaymentDate; set { canChangePaymentDate = value; OnPropertyChanged(nameof(CanChangePaymentDate)); } }
        public bool CanChoosePaymentFrequency { get => canChoosePaymentFrequency; set { canChoosePaymentFrequency = value; OnPropertyChanged(nameof(CanChoosePaymentFrequency)); } }
        public bool CanSkipBankUpdate { get => canSkipBankUpdate; set { canSkipBankUpdate = value; OnPropertyChanged(nameof(CanSkipBankUpdate)); } }
        public PaymentInfo CurrentPaymentInfo { get => currentPaymentInfo; set { currentPaymentInfo = value; OnPropertyChanged(nameof(CurrentPaymentInfo)); } }
        public bool HasReturnedPayment { get => hasReturnedPayment; set { hasReturnedPayment = value; OnPropertyChanged(nameof(HasReturnedPayment)); } }
        public string InvalidError { get => invalidError; set { invalidError = value; OnPropertyChanged(nameof(InvalidError)); } }
        public bool IsAddBankLayoutVisible { get => isAddBankLayoutVisible; set { isAddBankLayoutVisible = value; OnPropertyChanged(nameof(IsAddBankLayoutVisible)); } }
        public bool IsAnnuityLoanPaymentViewVisible { get => isAnnuityLoanPaymentViewVisible; set { isAnnuityLoanPaymentViewVisible = value; OnPropertyChanged(nameof(IsAnnuityLoanPaymentViewVisible)); } }
        public bool IsBankErrorPopupVisible { get => isBankErrorPopupVisible; set { isBankErrorPopupVisible = value; OnPropertyChanged(nameof(IsBankErrorPopupVisible)); } }
        public bool IsBankVerificationErrorVisible { get => isBankVerificationErrorVisible; set { isBankVerificationErrorVisible = value; OnPropertyChanged(nameof(IsBankVerificationErrorVisible)); } }
        public bool IsEFTAdditionalAmountViewVisible { get => isEFTAdditionalAmountViewVisible; set { isEFTAdditionalAmountViewVisible = value; OnPropertyChanged(nameof(IsEFTAdditionalAmountViewVisible)); } }
        public bool IsEditBankLayoutVisible { get => isEditBankLayoutVisible; set { isEditBankLayoutVisible = value; OnPropertyChanged(nameof(IsEditBankLayoutVisible)); } }
        public bool IsInvalidErrorVisible { get => isInvalidErrorVisible; set { isInvalidErrorVisible = value; OnPropertyChanged(nameof(IsInvalidErrorVisible)); } }
        public bool IsLapseWarningVisible { get => isLapseWarningVisible; set { isLapseWarningVisible = value; OnPropertyChanged(nameof(IsLapseWarningVisible)); } }
        public bool IsMECWarningPopupVisible { get => isMECWarningPopupVisible; set { isMECWarningPopupVisible = value; OnPropertyChanged(nameof(IsMECWarningPopupVisible)); } }
        public bool IsOptedForRecurringPayment { get => isOptedForRecurringPayment; set { isOptedForRecurringPayment = value; OnPropertyChanged(nameof(IsOptedForRecurringPayment)); } }
        public bool IsRecurringSetupAllowed { get => isRecurringSetupAllowed; set { isRecurringSetupAllowed = value; OnPropertyChanged(nameof(IsRecurringSetupAllowed)); } }
        public bool IsSchedulePaymentViewVisible { get => isSchedulePaymentViewVisible; set { isSchedulePaymentViewVisible = value; OnPropertyChanged(nameof(IsSchedulePaymentViewVisible)); } }
        public FormattedString LapseWarningMessage1 { get => lapseWarningMessage1; set { lapseWarningMessage1 = value; OnPropertyChanged(nameof(LapseWarningMessage1)); } }
        public FormattedString LapseWarningMessage2 { get => lapseWarningMessage2; set { lapseWarningMessage2 = value; OnPropertyChanged(nameof(LapseWarningMessage2)); } }
        public FormattedString MECWarningMessageText1 { get => mECWarningMessageText1; set { mECWarningMessageText1 = value; OnPropertyChanged(nameof(MECWarningMessageText1)); } }
        public FormattedString MECWarningMessageText2 { get => mECWarningMessageText2; set { mECWarningMessageText2 = value; OnPropertyChanged(nameof(MECWarningMessageText2)); } }
        public string PaymentFrequency { get => paymentFrequency; set { paymentFrequency = value; OnPropertyChanged(nameof(PaymentFrequency)); } }
        public List<object> PaymentFrequencyList { get => paymentFrequencyList; set { paymentFrequencyList = value; OnPropertyChanged(nameof(PaymentFrequencyList)); } }
        public string ReTypeAccountNumberError { get => reTypeAccountNumberError; set { reTypeAccountNumberError = value; OnPropertyChanged(nameof(ReTypeAccountNumberError)); } }
        public FormattedString RecurringPaymentMessage { get => recurringPaymentMessage; set { recurringPaymentMessage = value; OnPropertyChanged(nameof(RecurringPaymentMessage)); } }
        public string ReturnedPaymentType { get => returnedPaymentType; set { returnedPaymentType = value; OnPropertyChanged(nameof(ReturnedPaymentType)); } }
        public string RoutingNumberError { get => routingNumberError; set { routingNumberError = value; OnPropertyChanged(nameof(RoutingNumberError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ProcessPaymentView;
        }
        #endregion Overridable Methods

        #region Payment Methods
        /// <summary>
        /// Last date a one-time payment can be scheduled for.
        /// </summary>
        public DateTime otpMaxDate = DateTime.Today.AddDays(30);

        private ICommand dueAmountSelectedCommand;
        public ICommand DueAmountSelectedCommand => dueAmountSelectedCommand ??= new Command<object>(async (parameter) => await ExecuteDueAmountSelectedCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteDueAmountSelectedCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        public void UpdateRecurringPaymentMessage(bool paymentDateChanged)
        {
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        public void SetupRecurringPaymentUI()
        {
        }
        #endregion Payment Methods

        #region Commands
        private ICommand bankErrorContinueCommand;
        public ICommand BankErrorContinueCommand => bankErrorContinueCommand ??= new Command<object>(async (parameter) => await ExecuteBankErrorContinueCommand(parameter));

        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        });

        private ICommand closeBankErrorPopupCommand;
        public ICommand CloseBankErrorPopupCommand => closeBankErrorPopupCommand ??= new Command<object>(async (parameter) => await ExecuteCloseBankErrorPopupCommand(parameter));

        private ICommand continueCommand;
        public ICommand ContinueCommand => continueCommand ??= new Command<object>(async (parameter) => await ExecuteContinueCommand(parameter));

        private ICommand editBankCommand;
        public ICommand EditBankCommand => editBankCommand ??= new Command<object>(async (parameter) => await ExecuteEditBankCommand(parameter));

        private ICommand lapseWarningCloseCommand;
        public ICommand LapseWarningCloseCommand => lapseWarningCloseCommand ??= new Command<object>(async (parameter) => await ExecuteLapseWarningCloseCommand(parameter));

        private ICommand lapseWarningContinueCommand;
        public ICommand LapseWarningContinueCommand => lapseWarningContinueCommand ??= new Command<object>(async (parameter) => await ExecuteLapseWarningContinueCommand(parameter));

        private ICommand mECContinueCommand;
        public ICommand MECContinueCommand => mECContinueCommand ??= new Command<object>(async (parameter) => await ExecuteMECContinueCommand(parameter));

        private ICommand mECGoBackCommand;
        public ICommand MECGoBackCommand => mECGoBackCommand ??= new Command<object>(async (parameter) => await ExecuteMECGoBackCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteBankErrorContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCloseBankErrorPopupCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteEditBankCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteLapseWarningCloseCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteLapseWarningContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteMECContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteMECGoBackCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
