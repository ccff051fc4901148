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
    /// The wizard that requests a policy loan or withdrawal: mode, amount, loan type, disbursement, review and submit.
    /// </summary>
    public class RequestFundsViewModel : BaseViewModel
    {
        #region Private Members
        private string acceptDisclosureImage;
        private string accountHolder;
        private string accountNumberMasked;
        private bool addressLine1;
        private bool addressLine2;
        private string authorizingSignatureName;
        private string bankName;
        private bool canChangeDisburseMethod;
        private bool canChangeLoanType;
        private string checkToOwnerImage;
        private string continueButtonText;
        private string currentDeathBenefit;
        private string deathBenefit;
        private Color deathBenefitCurveColor;
        private double deathBenefitCurveValue;
        private string eFTToBankImage;
        private string entryFundAmount;
        private decimal finalAmount;
        private decimal fundAmount;
        private string fundMode;
        private bool hasBankAccount;
        private bool hasPreviousStep;
        private bool hasThreshold;
        private bool initializeFundsRequestUI;
        private decimal interestRate;
        private bool isAmountSelected;
        private bool isButtonLayoutVisible;
        private bool isContinueButtonDisabled;
        private bool isEFTPayment;
        private bool isFundAmountStepVisible;
        private bool isFundDisburseStepVisible;
        private bool isFundModeStepVisible;
        private bool isFundRequestSuccessVisible;
        private bool isLoan;
        private bool isLoanTypeAvailable;
        private bool isLoanTypeStepVisible;
        private bool isSubmitStepVisible;
        private bool isTitleLayoutVisible;
        private bool isWarningStepVisible;
        private string loanType;
        private List<LoanTypeInfo> loanTypeList;
        private decimal maxFundAmount;
        private decimal minFundAmount;
        private string policyNumber;
        private double sliderStepAmount;
        private string stepImage;
        private string stepTitle;
        private decimal thresholdAmount;
        private string thresholdMessage;
        private List<object> warningPoints;
        #endregion Private Members

        #region Properties
        public string AcceptDisclosureImage { get => acceptDisclosureImage; set { acceptDisclosureImage = value; OnPropertyChanged(nameof(AcceptDisclosureImage)); } }
        public string AccountHolder { get => accountHolder; set { accountHolder = value; OnPropertyChanged(nameof(AccountHolder)); } }
        public string AccountNumberMasked { get => accountNumberMasked; set { accountNumberMasked = value; OnPropertyChanged(nameof(AccountNumberMasked)); } }
        public bool AddressLine1 { get => addressLine1; set { addressLine1 = value; OnPropertyChanged(nameof(AddressLine1)); } }
        public bool AddressLine2 { get => addressLine2; set { addressLine2 = value; OnPropertyChanged(nameof(AddressLine2)); } }
        public string AuthorizingSignatureName { get => authorizingSignatureName; set { authorizingSignatureName = value; OnPropertyChanged(nameof(AuthorizingSignatureName)); } }
        public string BankName { get => bankName; set { bankName = value; OnPropertyChanged(nameof(BankName)); } }
        public bool CanChangeDisburseMethod { get => canChangeDisburseMethod; set { canChangeDisburseMethod = value; OnPropertyChanged(nameof(CanChangeDisburseMethod)); } }
        public bool CanChangeLoanType { get => canChangeLoanType; set { canChangeLoanType = value; OnPropertyChanged(nameof(CanChangeLoanType)); } }
        public string CheckToOwnerImage { get => checkToOwnerImage; set { checkToOwnerImage = value; OnPropertyChanged(nameof(CheckToOwnerImage)); } }
        public string ContinueButtonText { get => continueButtonText; set { continueButtonText = value; OnPropertyChanged(nameof(ContinueButtonText)); } }
        public string CurrentDeathBenefit { get => currentDeathBenefit; set { currentDeathBenefit = value; OnPropertyChanged(nameof(CurrentDeathBenefit)); } }
        public string DeathBenefit { get => deathBenefit; set { deathBenefit = value; OnPropertyChanged(nameof(DeathBenefit)); } }
        public Color DeathBenefitCurveColor { get => deathBenefitCurveColor; set { deathBenefitCurveColor = value; OnPropertyChanged(nameof(DeathBenefitCurveColor)); } }
        public double DeathBenefitCurveValue { get => deathBenefitCurveValue; set { deathBenefitCurveValue = value; OnPropertyChanged(nameof(DeathBenefitCurveValue)); } }
        public string EFTToBankImage { get => eFTToBankImage; set { eFTToBankImage = value; OnPropertyChanged(nameof(EFTToBankImage)); } }
        public string EntryFundAmount { get => entryFundAmount; set { entryFundAmount = value; OnPropertyChanged(nameof(EntryFundAmount)); } }
        public decimal FinalAmount { get => finalAmount; set { finalAmount = value; OnPropertyChanged(nameof(FinalAmount)); } }
        public decimal FundAmount { get => fundAmount; set { fundAmount = value; OnPropertyChanged(nameof(FundAmount)); } }
        public string FundMode { get => fundMode; set { fundMode = value; OnPropertyChanged(nameof(FundMode)); } }
        public bool HasBankAccount { get => hasBankAccount; set { hasBankAccount = value; OnPropertyChanged(nameof(HasBankAccount)); } }
        public bool HasPreviousStep { get => hasPreviousStep; set { hasPreviousStep = value; OnPropertyChanged(nameof(HasPreviousStep)); } }
        public bool HasThreshold { get => hasThreshold; set { hasThreshold = value; OnPropertyChanged(nameof(HasThreshold)); } }
        public bool InitializeFundsRequestUI { get => initializeFundsRequestUI; set { initializeFundsRequestUI = value; OnPropertyChanged(nameof(InitializeFundsRequestUI)); } }
        public decimal InterestRate { get => interestRate; set { interestRate = value; OnPropertyChanged(nameof(InterestRate)); } }
        public bool IsAmountSelected { get => isAmountSelected; set { isAmountSelected = value; OnPropertyChanged(nameof(IsAmountSelected)); } }
        public bool IsButtonLayoutVisible { get => isButtonLayoutVisible; set { isButtonLayoutVisible = value; OnPropertyChanged(nameof(IsButtonLayoutVisible)); } }
        public bool IsContinueButtonDisabled { get => isContinueButtonDisabled; set { isContinueButtonDisabled = value; OnPropertyChanged(nameof(IsContinueButtonDisabled)); } }
        public bool IsEFTPayment { get => isEFTPayment; set { isEFTPayment = value; OnPropertyChanged(nameof(IsEFTPayment)); } }
        public bool IsFundAmountStepVisible { get => isFundAmountStepVisible; set { isFundAmountStepVisible = value; OnPropertyChanged(nameof(IsFundAmountStepVisible)); } }
        public bool IsFundDisburseStepVisible { get => isFundDisburseStepVisible; set { isFundDisburseStepVisible = value; OnPropertyChanged(nameof(IsFundDisburseStepVisible)); } }
        public bool IsFundModeStepVisible { get => isFundModeStepVisible; set { isFundModeStepVisible = value; OnPropertyChanged(nameof(IsFundModeStepVisible)); } }
        public bool IsFundRequestSuccessVisible { get => isFundRequestSuccessVisible; set { isFundRequestSuccessVisible = value; OnPropertyChanged(nameof(IsFundRequestSuccessVisible)); } }
        public bool IsLoan { get => isLoan; set { isLoan = value; OnPropertyChanged(nameof(IsLoan)); } }
        public bool IsLoanTypeAvailable { get => isLoanTypeAvailable; set { isLoanTypeAvailable = value; OnPropertyChanged(nameof(IsLoanTypeAvailable)); } }
        public bool IsLoanTypeStepVisible { get => isLoanTypeStepVisible; set { isLoanTypeStepVisible = value; OnPropertyChanged(nameof(IsLoanTypeStepVisible)); } }
        public bool IsSubmitStepVisible { get => isSubmitStepVisible; set { isSubmitStepVisible = value; OnPropertyChanged(nameof(IsSubmitStepVisible)); } }
        public bool IsTitleLayoutVisible { get => isTitleLayoutVisible; set { isTitleLayoutVisible = value; OnPropertyChanged(nameof(IsTitleLayoutVisible)); } }
        public bool IsWarningStepVisible { get => isWarningStepVisible; set { isWarningStepVisible = value; OnPropertyChanged(nameof(IsWarningStepVisible)); } }
        public string LoanType { get => loanType; set { loanType = value; OnPropertyChanged(nameof(LoanType)); } }
        public List<LoanTypeInfo> LoanTypeList { get => loanTypeList; set { loanTypeList = value; OnPropertyChanged(nameof(LoanTypeList)); } }
        public decimal MaxFundAmount { get => maxFundAmount; set { maxFundAmount = value; OnPropertyChanged(nameof(MaxFundAmount)); } }
        public decimal MinFundAmount { get => minFundAmount; set { minFundAmount = value; OnPropertyChanged(nameof(MinFundAmount)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public double SliderStepAmount { get => sliderStepAmount; set { sliderStepAmount = value; OnPropertyChanged(nameof(SliderStepAmount)); } }
        public string StepImage { get => stepImage; set { stepImage = value; OnPropertyChanged(nameof(StepImage)); } }
        public string StepTitle { get => stepTitle; set { stepTitle = value; OnPropertyChanged(nameof(StepTitle)); } }
        public decimal ThresholdAmount { get => thresholdAmount; set { thresholdAmount = value; OnPropertyChanged(nameof(ThresholdAmount)); } }
        public string ThresholdMessage { get => thresholdMessage; set { thresholdMessage = value; OnPropertyChanged(nameof(ThresholdMessage)); } }
        public List<object> WarningPoints { get => warningPoints; set { warningPoints = value; OnPropertyChanged(nameof(WarningPoints)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RequestFundsView;
        }
        #endregion Overridable Methods

        #region Fund Request State
        public bool isLoanTypeApplicable;
        public bool isInterestRateVisible;
        public bool isCostBasisOverridden;
        public bool isEligibleForLoan;
        public bool isEligibleForWithdrawal;
        public decimal maxLoanRequestAmount;
        public decimal eligibleAmountForWithdrawal;
        public decimal costBasisAmount;
        public Policy currentPolicy;
        #endregion Fund Request State

        #region Fund Request Methods
        /// <summary>
        /// Part of the screen's job (job 10 of PLAN.md), filled when that job is done.
        /// </summary>
        public void RefreshDeathBenefitCurve()
        {
        }

        /// <summary>
        /// Part of the screen's job (job 10 of PLAN.md), filled when that job is done.
        /// </summary>
        public void DisplayLoanTypeStep()
        {
        }

        /// <summary>
        /// Part of the screen's job (job 10 of PLAN.md), filled when that job is done.
        /// </summary>
        public void DisplayFundDisburseStep()
        {
        }
        #endregion Fund Request Methods

        #region Commands
        private ICommand checkDisclosureCommand;
        public ICommand CheckDisclosureCommand => checkDisclosureCommand ??= new Command<object>(async (parameter) => await ExecuteCheckDisclosureCommand(parameter));

        private ICommand checkToOwnerSelectedCommand;
        public ICommand CheckToOwnerSelectedCommand => checkToOwnerSelectedCommand ??= new Command<object>(async (parameter) => await ExecuteCheckToOwnerSelectedCommand(parameter));

        private ICommand closeSuccessPopupCommand;
        public ICommand CloseSuccessPopupCommand => closeSuccessPopupCommand ??= new Command<object>(async (parameter) => await ExecuteCloseSuccessPopupCommand(parameter));

        private ICommand eFTToBankSelectedCommand;
        public ICommand EFTToBankSelectedCommand => eFTToBankSelectedCommand ??= new Command<object>(async (parameter) => await ExecuteEFTToBankSelectedCommand(parameter));

        private ICommand stepContinueCommand;
        public ICommand StepContinueCommand => stepContinueCommand ??= new Command<object>(async (parameter) => await ExecuteStepContinueCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 10 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCheckDisclosureCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 10 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCheckToOwnerSelectedCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 10 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCloseSuccessPopupCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 10 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteEFTToBankSelectedCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 10 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteStepContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
