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
    /// One policy in full (summary, details, transactions, loans, allocations, beneficiaries, documents) and the start of the policy's actions.
    /// </summary>
    public class PolicyDetailsViewModel : BaseViewModel
    {
        #region Private Members
        private string accessbilityFundStack;
        private string accessbiltyLoanStatus;
        private string accessibilityNextPayment;
        private string additionalBenefitsCardImage;
        private List<ChartData> allocationsChartData;
        private string bonusAccumulationAccessibilityText;
        private double bonusAccumulationValue;
        private bool canChangeAllocations;
        private string cashAvailableForLoan;
        private FormattedString cashUnavaialbleError;
        private List<object> contingentBeneficiaryList;
        private string contributionFrequency;
        private List<object> currentTransactionsList;
        private DetailsViewInfo detailInfo;
        private List<object> fundInfoList;
        private bool gifLoadingText;
        private bool hasReturnedPayment;
        private bool hasSummaryContextMenu;
        private string interestCreditedEndDate;
        private string interestCreditedStartDate;
        private string interestEarned;
        private int interestEarnedColumn;
        private bool isAccordianListVisible;
        private bool isAdditionalBenefitsDetailVisible;
        private bool isAllocationsLoading;
        private bool isAnnuity;
        private bool isAnnuityContributionStackVisible;
        private bool isBonusAccumulationValueVisible;
        private bool isCashAvailableForFundRequest;
        private bool isContingentBeneficiaryListVisible;
        private bool isContributionFrequencyVisible;
        private bool isContributionSeparatorVisible;
        private bool isEligibleForFunds;
        private bool isEligibleForLoan;
        private bool isEligibleForWithdrawal;
        private bool isGLIRProjectionsVisible;
        private bool isInMECStatus;
        private bool isIneligibleForLoanOrWithdrawal;
        private bool isInterestCreditedAvailable;
        private bool isLoanAccruedInterestVisible;
        private bool isLoanActive;
        private bool isLoanInterestRateVisible;
        private bool isLoanTransactionsHistoryVisible;
        private bool isLoansRepeaterViewVisible;
        private bool isNextInterestCreditedDateVisible;
        private bool isNotBilledMessageVisible;
        private bool isOverDueLabelVisible;
        private bool isPaymentAllowed;
        private bool isPaymentDueLayoutVisible;
        private bool isPolicyFullyPaid;
        private bool isPolicyInfoVisibile;
        private bool isProductInfoVisible;
        private bool isProjectionsLoading;
        private bool isSPDAnnuity;
        private bool isTerminatedLayoutVisible;
        private bool isTotalLoanBalanceCardVisible;
        private bool isTotalOutstandingLoanVisible;
        private bool isTransactionsAvailable;
        private bool isTransactionsLoading;
        private bool isVariableAnnuity;
        private bool isVariableProductDetailsVisible;
        private bool isVariableProductFeaturesVisible;
        private List<Document> policyDocumentList;
        private bool hasPolicyDocuments;
        private bool isVariableUniversalLife;
        private bool isViewLatestBillStatementLinkVisible;
        private bool isWeightedAverageCreditVisible;
        private bool isWholeLife;
        private string loanAccruedInterest;
        private string loanAmountEligibility;
        private string loanBalanceAmount;
        private string loanInterestRate;
        private string loanInterestStatus;
        private string nextLoanInterestDueDate;
        private string nextLoanInterestDueAmount;
        private string loanOrWithdrawalIneligibleError;
        private string loanPayoff;
        private List<object> loanTransactionsList;
        private List<object> loansList;
        private bool melleliaGifLoading;
        private string nextInterestCreditedDate;
        private string nextPaymentDueAmount;
        private string nextPaymentDueByText;
        private string notBilledMessage;
        private string overDue;
        private string policyNumber;
        private List<object> primaryBeneficiaryList;
        private string productType;
        private ProjectionsResponse projections;
        private string returnedPaymentType;
        private bool showIndexStrategyDisclosure;
        private List<object> summaryAccordianList;
        private List<string> summaryContextMenuItemList;
        private string terminatedDate;
        private string totalCash;
        private string totalContributionMade;
        private string totalOutstandingLoan;
        private List<object> transactionsList;
        private string variableProductCardImage;
        private string viewLatestBillStatementLinkText;
        private string weightedAverageCredit;
        private int weightedAverageCreditColumn;
        private string withdrawalAmountEligibility;
        #endregion Private Members

        #region Properties
        public string AccessbilityFundStack { get => accessbilityFundStack; set { accessbilityFundStack = value; OnPropertyChanged(nameof(AccessbilityFundStack)); } }
        public string AccessbiltyLoanStatus { get => accessbiltyLoanStatus; set { accessbiltyLoanStatus = value; OnPropertyChanged(nameof(AccessbiltyLoanStatus)); } }
        public string AccessibilityNextPayment { get => accessibilityNextPayment; set { accessibilityNextPayment = value; OnPropertyChanged(nameof(AccessibilityNextPayment)); } }
        public string AdditionalBenefitsCardImage { get => additionalBenefitsCardImage; set { additionalBenefitsCardImage = value; OnPropertyChanged(nameof(AdditionalBenefitsCardImage)); } }
        public List<ChartData> AllocationsChartData { get => allocationsChartData; set { allocationsChartData = value; OnPropertyChanged(nameof(AllocationsChartData)); } }
        public string BonusAccumulationAccessibilityText { get => bonusAccumulationAccessibilityText; set { bonusAccumulationAccessibilityText = value; OnPropertyChanged(nameof(BonusAccumulationAccessibilityText)); } }
        public double BonusAccumulationValue { get => bonusAccumulationValue; set { bonusAccumulationValue = value; OnPropertyChanged(nameof(BonusAccumulationValue)); } }
        public bool CanChangeAllocations { get => canChangeAllocations; set { canChangeAllocations = value; OnPropertyChanged(nameof(CanChangeAllocations)); } }
        public string CashAvailableForLoan { get => cashAvailableForLoan; set { cashAvailableForLoan = value; OnPropertyChanged(nameof(CashAvailableForLoan)); } }
        public FormattedString CashUnavaialbleError { get => cashUnavaialbleError; set { cashUnavaialbleError = value; OnPropertyChanged(nameof(CashUnavaialbleError)); } }
        public List<object> ContingentBeneficiaryList { get => contingentBeneficiaryList; set { contingentBeneficiaryList = value; OnPropertyChanged(nameof(ContingentBeneficiaryList)); } }
        public string ContributionFrequency { get => contributionFrequency; set { contributionFrequency = value; OnPropertyChanged(nameof(ContributionFrequency)); } }
        public List<object> CurrentTransactionsList { get => currentTransactionsList; set { currentTransactionsList = value; OnPropertyChanged(nameof(CurrentTransactionsList)); } }
        public DetailsViewInfo DetailInfo { get => detailInfo; set { detailInfo = value; OnPropertyChanged(nameof(DetailInfo)); } }
        public List<object> FundInfoList { get => fundInfoList; set { fundInfoList = value; OnPropertyChanged(nameof(FundInfoList)); } }
        public bool GifLoadingText { get => gifLoadingText; set { gifLoadingText = value; OnPropertyChanged(nameof(GifLoadingText)); } }
        public bool HasReturnedPayment { get => hasReturnedPayment; set { hasReturnedPayment = value; OnPropertyChanged(nameof(HasReturnedPayment)); } }
        public bool HasSummaryContextMenu { get => hasSummaryContextMenu; set { hasSummaryContextMenu = value; OnPropertyChanged(nameof(HasSummaryContextMenu)); } }
        public string InterestCreditedEndDate { get => interestCreditedEndDate; set { interestCreditedEndDate = value; OnPropertyChanged(nameof(InterestCreditedEndDate)); } }
        public string InterestCreditedStartDate { get => interestCreditedStartDate; set { interestCreditedStartDate = value; OnPropertyChanged(nameof(InterestCreditedStartDate)); } }
        public string InterestEarned { get => interestEarned; set { interestEarned = value; OnPropertyChanged(nameof(InterestEarned)); } }
        public int InterestEarnedColumn { get => interestEarnedColumn; set { interestEarnedColumn = value; OnPropertyChanged(nameof(InterestEarnedColumn)); } }
        public bool IsAccordianListVisible { get => isAccordianListVisible; set { isAccordianListVisible = value; OnPropertyChanged(nameof(IsAccordianListVisible)); } }
        public bool IsAdditionalBenefitsDetailVisible { get => isAdditionalBenefitsDetailVisible; set { isAdditionalBenefitsDetailVisible = value; OnPropertyChanged(nameof(IsAdditionalBenefitsDetailVisible)); } }
        public bool IsAllocationsLoading { get => isAllocationsLoading; set { isAllocationsLoading = value; OnPropertyChanged(nameof(IsAllocationsLoading)); } }
        public bool IsAnnuity { get => isAnnuity; set { isAnnuity = value; OnPropertyChanged(nameof(IsAnnuity)); } }
        public bool IsAnnuityContributionStackVisible { get => isAnnuityContributionStackVisible; set { isAnnuityContributionStackVisible = value; OnPropertyChanged(nameof(IsAnnuityContributionStackVisible)); } }
        public bool IsBonusAccumulationValueVisible { get => isBonusAccumulationValueVisible; set { isBonusAccumulationValueVisible = value; OnPropertyChanged(nameof(IsBonusAccumulationValueVisible)); } }
        public bool IsCashAvailableForFundRequest { get => isCashAvailableForFundRequest; set { isCashAvailableForFundRequest = value; OnPropertyChanged(nameof(IsCashAvailableForFundRequest)); } }
        public bool IsContingentBeneficiaryListVisible { get => isContingentBeneficiaryListVisible; set { isContingentBeneficiaryListVisible = value; OnPropertyChanged(nameof(IsContingentBeneficiaryListVisible)); } }
        public bool IsContributionFrequencyVisible { get => isContributionFrequencyVisible; set { isContributionFrequencyVisible = value; OnPropertyChanged(nameof(IsContributionFrequencyVisible)); } }
        public bool IsContributionSeparatorVisible { get => isContributionSeparatorVisible; set { isContributionSeparatorVisible = value; OnPropertyChanged(nameof(IsContributionSeparatorVisible)); } }
        public bool IsEligibleForFunds { get => isEligibleForFunds; set { isEligibleForFunds = value; OnPropertyChanged(nameof(IsEligibleForFunds)); } }
        public bool IsEligibleForLoan { get => isEligibleForLoan; set { isEligibleForLoan = value; OnPropertyChanged(nameof(IsEligibleForLoan)); } }
        public bool IsEligibleForWithdrawal { get => isEligibleForWithdrawal; set { isEligibleForWithdrawal = value; OnPropertyChanged(nameof(IsEligibleForWithdrawal)); } }
        public bool IsGLIRProjectionsVisible { get => isGLIRProjectionsVisible; set { isGLIRProjectionsVisible = value; OnPropertyChanged(nameof(IsGLIRProjectionsVisible)); } }
        public bool IsInMECStatus { get => isInMECStatus; set { isInMECStatus = value; OnPropertyChanged(nameof(IsInMECStatus)); } }
        public bool IsIneligibleForLoanOrWithdrawal { get => isIneligibleForLoanOrWithdrawal; set { isIneligibleForLoanOrWithdrawal = value; OnPropertyChanged(nameof(IsIneligibleForLoanOrWithdrawal)); } }
        public bool IsInterestCreditedAvailable { get => isInterestCreditedAvailable; set { isInterestCreditedAvailable = value; OnPropertyChanged(nameof(IsInterestCreditedAvailable)); } }
        public bool IsLoanAccruedInterestVisible { get => isLoanAccruedInterestVisible; set { isLoanAccruedInterestVisible = value; OnPropertyChanged(nameof(IsLoanAccruedInterestVisible)); } }
        public bool IsLoanActive { get => isLoanActive; set { isLoanActive = value; OnPropertyChanged(nameof(IsLoanActive)); } }
        public bool IsLoanInterestRateVisible { get => isLoanInterestRateVisible; set { isLoanInterestRateVisible = value; OnPropertyChanged(nameof(IsLoanInterestRateVisible)); } }
        public bool IsLoanTransactionsHistoryVisible { get => isLoanTransactionsHistoryVisible; set { isLoanTransactionsHistoryVisible = value; OnPropertyChanged(nameof(IsLoanTransactionsHistoryVisible)); } }
        public bool IsLoansRepeaterViewVisible { get => isLoansRepeaterViewVisible; set { isLoansRepeaterViewVisible = value; OnPropertyChanged(nameof(IsLoansRepeaterViewVisible)); } }
        public bool IsNextInterestCreditedDateVisible { get => isNextInterestCreditedDateVisible; set { isNextInterestCreditedDateVisible = value; OnPropertyChanged(nameof(IsNextInterestCreditedDateVisible)); } }
        public bool IsNotBilledMessageVisible { get => isNotBilledMessageVisible; set { isNotBilledMessageVisible = value; OnPropertyChanged(nameof(IsNotBilledMessageVisible)); } }
        public bool IsOverDueLabelVisible { get => isOverDueLabelVisible; set { isOverDueLabelVisible = value; OnPropertyChanged(nameof(IsOverDueLabelVisible)); } }
        public bool IsPaymentAllowed { get => isPaymentAllowed; set { isPaymentAllowed = value; OnPropertyChanged(nameof(IsPaymentAllowed)); } }
        public bool IsPaymentDueLayoutVisible { get => isPaymentDueLayoutVisible; set { isPaymentDueLayoutVisible = value; OnPropertyChanged(nameof(IsPaymentDueLayoutVisible)); } }
        public bool IsPolicyFullyPaid { get => isPolicyFullyPaid; set { isPolicyFullyPaid = value; OnPropertyChanged(nameof(IsPolicyFullyPaid)); } }
        public bool IsPolicyInfoVisibile { get => isPolicyInfoVisibile; set { isPolicyInfoVisibile = value; OnPropertyChanged(nameof(IsPolicyInfoVisibile)); } }
        public bool IsProductInfoVisible { get => isProductInfoVisible; set { isProductInfoVisible = value; OnPropertyChanged(nameof(IsProductInfoVisible)); } }
        public bool IsProjectionsLoading { get => isProjectionsLoading; set { isProjectionsLoading = value; OnPropertyChanged(nameof(IsProjectionsLoading)); } }
        public bool IsSPDAnnuity { get => isSPDAnnuity; set { isSPDAnnuity = value; OnPropertyChanged(nameof(IsSPDAnnuity)); } }
        public bool IsTerminatedLayoutVisible { get => isTerminatedLayoutVisible; set { isTerminatedLayoutVisible = value; OnPropertyChanged(nameof(IsTerminatedLayoutVisible)); } }
        public bool IsTotalLoanBalanceCardVisible { get => isTotalLoanBalanceCardVisible; set { isTotalLoanBalanceCardVisible = value; OnPropertyChanged(nameof(IsTotalLoanBalanceCardVisible)); } }
        public bool IsTotalOutstandingLoanVisible { get => isTotalOutstandingLoanVisible; set { isTotalOutstandingLoanVisible = value; OnPropertyChanged(nameof(IsTotalOutstandingLoanVisible)); } }
        public bool IsTransactionsAvailable { get => isTransactionsAvailable; set { isTransactionsAvailable = value; OnPropertyChanged(nameof(IsTransactionsAvailable)); } }
        public bool IsTransactionsLoading { get => isTransactionsLoading; set { isTransactionsLoading = value; OnPropertyChanged(nameof(IsTransactionsLoading)); } }
        public bool IsVariableAnnuity { get => isVariableAnnuity; set { isVariableAnnuity = value; OnPropertyChanged(nameof(IsVariableAnnuity)); } }
        public bool IsVariableProductDetailsVisible { get => isVariableProductDetailsVisible; set { isVariableProductDetailsVisible = value; OnPropertyChanged(nameof(IsVariableProductDetailsVisible)); } }
        public bool IsVariableProductFeaturesVisible { get => isVariableProductFeaturesVisible; set { isVariableProductFeaturesVisible = value; OnPropertyChanged(nameof(IsVariableProductFeaturesVisible)); } }
        public List<Document> PolicyDocumentList { get => policyDocumentList; set { policyDocumentList = value; OnPropertyChanged(nameof(PolicyDocumentList)); } }
        public bool HasPolicyDocuments { get => hasPolicyDocuments; set { hasPolicyDocuments = value; OnPropertyChanged(nameof(HasPolicyDocuments)); } }
        public bool IsVariableUniversalLife { get => isVariableUniversalLife; set { isVariableUniversalLife = value; OnPropertyChanged(nameof(IsVariableUniversalLife)); } }
        public bool IsViewLatestBillStatementLinkVisible { get => isViewLatestBillStatementLinkVisible; set { isViewLatestBillStatementLinkVisible = value; OnPropertyChanged(nameof(IsViewLatestBillStatementLinkVisible)); } }
        public bool IsWeightedAverageCreditVisible { get => isWeightedAverageCreditVisible; set { isWeightedAverageCreditVisible = value; OnPropertyChanged(nameof(IsWeightedAverageCreditVisible)); } }
        public bool IsWholeLife { get => isWholeLife; set { isWholeLife = value; OnPropertyChanged(nameof(IsWholeLife)); } }
        public string LoanAccruedInterest { get => loanAccruedInterest; set { loanAccruedInterest = value; OnPropertyChanged(nameof(LoanAccruedInterest)); } }
        public string LoanAmountEligibility { get => loanAmountEligibility; set { loanAmountEligibility = value; OnPropertyChanged(nameof(LoanAmountEligibility)); } }
        public string LoanBalanceAmount { get => loanBalanceAmount; set { loanBalanceAmount = value; OnPropertyChanged(nameof(LoanBalanceAmount)); } }
        public string LoanInterestRate { get => loanInterestRate; set { loanInterestRate = value; OnPropertyChanged(nameof(LoanInterestRate)); } }
        public string LoanInterestStatus { get => loanInterestStatus; set { loanInterestStatus = value; OnPropertyChanged(nameof(LoanInterestStatus)); } }
        public string NextLoanInterestDueDate { get => nextLoanInterestDueDate; set { nextLoanInterestDueDate = value; OnPropertyChanged(nameof(NextLoanInterestDueDate)); } }
        public string NextLoanInterestDueAmount { get => nextLoanInterestDueAmount; set { nextLoanInterestDueAmount = value; OnPropertyChanged(nameof(NextLoanInterestDueAmount)); } }
        public string LoanOrWithdrawalIneligibleError { get => loanOrWithdrawalIneligibleError; set { loanOrWithdrawalIneligibleError = value; OnPropertyChanged(nameof(LoanOrWithdrawalIneligibleError)); } }
        public string LoanPayoff { get => loanPayoff; set { loanPayoff = value; OnPropertyChanged(nameof(LoanPayoff)); } }
        public List<object> LoanTransactionsList { get => loanTransactionsList; set { loanTransactionsList = value; OnPropertyChanged(nameof(LoanTransactionsList)); } }
        public List<object> LoansList { get => loansList; set { loansList = value; OnPropertyChanged(nameof(LoansList)); } }
        public bool MelleliaGifLoading { get => melleliaGifLoading; set { melleliaGifLoading = value; OnPropertyChanged(nameof(MelleliaGifLoading)); } }
        public string NextInterestCreditedDate { get => nextInterestCreditedDate; set { nextInterestCreditedDate = value; OnPropertyChanged(nameof(NextInterestCreditedDate)); } }
        public string NextPaymentDueAmount { get => nextPaymentDueAmount; set { nextPaymentDueAmount = value; OnPropertyChanged(nameof(NextPaymentDueAmount)); } }
        public string NextPaymentDueByText { get => nextPaymentDueByText; set { nextPaymentDueByText = value; OnPropertyChanged(nameof(NextPaymentDueByText)); } }
        public string NotBilledMessage { get => notBilledMessage; set { notBilledMessage = value; OnPropertyChanged(nameof(NotBilledMessage)); } }
        public string OverDue { get => overDue; set { overDue = value; OnPropertyChanged(nameof(OverDue)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public List<object> PrimaryBeneficiaryList { get => primaryBeneficiaryList; set { primaryBeneficiaryList = value; OnPropertyChanged(nameof(PrimaryBeneficiaryList)); } }
        public string ProductType { get => productType; set { productType = value; OnPropertyChanged(nameof(ProductType)); } }
        public ProjectionsResponse Projections { get => projections; set { projections = value; OnPropertyChanged(nameof(Projections)); } }
        public string ReturnedPaymentType { get => returnedPaymentType; set { returnedPaymentType = value; OnPropertyChanged(nameof(ReturnedPaymentType)); } }
        public bool ShowIndexStrategyDisclosure { get => showIndexStrategyDisclosure; set { showIndexStrategyDisclosure = value; OnPropertyChanged(nameof(ShowIndexStrategyDisclosure)); } }
        public List<object> SummaryAccordianList { get => summaryAccordianList; set { summaryAccordianList = value; OnPropertyChanged(nameof(SummaryAccordianList)); } }
        public List<string> SummaryContextMenuItemList { get => summaryContextMenuItemList; set { summaryContextMenuItemList = value; OnPropertyChanged(nameof(SummaryContextMenuItemList)); } }
        public string TerminatedDate { get => terminatedDate; set { terminatedDate = value; OnPropertyChanged(nameof(TerminatedDate)); } }
        public string TotalCash { get => totalCash; set { totalCash = value; OnPropertyChanged(nameof(TotalCash)); } }
        public string TotalContributionMade { get => totalContributionMade; set { totalContributionMade = value; OnPropertyChanged(nameof(TotalContributionMade)); } }
        public string TotalOutstandingLoan { get => totalOutstandingLoan; set { totalOutstandingLoan = value; OnPropertyChanged(nameof(TotalOutstandingLoan)); } }
        public List<object> TransactionsList { get => transactionsList; set { transactionsList = value; OnPropertyChanged(nameof(TransactionsList)); } }
        public string VariableProductCardImage { get => variableProductCardImage; set { variableProductCardImage = value; OnPropertyChanged(nameof(VariableProductCardImage)); } }
        public string ViewLatestBillStatementLinkText { get => viewLatestBillStatementLinkText; set { viewLatestBillStatementLinkText = value; OnPropertyChanged(nameof(ViewLatestBillStatementLinkText)); } }
        public string WeightedAverageCredit { get => weightedAverageCredit; set { weightedAverageCredit = value; OnPropertyChanged(nameof(WeightedAverageCredit)); } }
        public int WeightedAverageCreditColumn { get => weightedAverageCreditColumn; set { weightedAverageCreditColumn = value; OnPropertyChanged(nameof(WeightedAverageCreditColumn)); } }
        public string WithdrawalAmountEligibility { get => withdrawalAmountEligibility; set { withdrawalAmountEligibility = value; OnPropertyChanged(nameof(WithdrawalAmountEligibility)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PolicyDetailsView;
        }
        #endregion Overridable Methods

        #region Policy Details Methods
        private ICommand interestCreditedCommand;
        public ICommand InterestCreditedCommand => interestCreditedCommand ??= new Command<object>(async (parameter) => await ExecuteInterestCreditedCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteInterestCreditedCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done. For now only
        /// the allocations tab's link to change allocations (job 8).
        /// </summary>
        public async Task PopulatePolicyTabData(string tabTitle)
        {
            var policy = BusinessFacade.Instance.CurrentCustomer?.PolicyList?.FirstOrDefault(item => item.IsCurrentPolicy);
            if (tabTitle != "ALLOCATIONS" || policy == null)
            {
                return;
            }

            if (BusinessFacade.Instance.PolicyTasks != null && BusinessFacade.Instance.PolicyTasks.TryGetValue(policy.PolicyNumber, out var policyTask) && policyTask != null)
            {
                await policyTask;
            }

            var configuration = await ConfigurationHandler.GetCustomerAppMasterConfiguration(false);
            CanChangeAllocations = policy.PolicyDetails != null && await FundAllocationsHandler.IsEligibleForAllocationChange(policy)
                                   && (policy.SystemCode?.Trim().ToUpper() != "LSWVTG" || configuration?.ChangeAllocationConfiguration?.IsAnnuityChangeAllocationsEnabled == true);
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        public Task OnContextMenuItemSelected(string menuItem)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        public Task FetchNextTransactionsHistoryRecordSet()
        {
            return Task.CompletedTask;
        }
        #endregion Policy Details Methods

        #region Commands
        private ICommand addBeneficairyCommand;
        public ICommand AddBeneficairyCommand => addBeneficairyCommand ??= new Command<object>(async (parameter) => await ExecuteAddBeneficairyCommand(parameter));

        private ICommand additionalBenefitsDetailsCommand;
        public ICommand AdditionalBenefitsDetailsCommand => additionalBenefitsDetailsCommand ??= new Command<object>(async (parameter) => await ExecuteAdditionalBenefitsDetailsCommand(parameter));

        private ICommand changeAllocationsCommand;
        public ICommand ChangeAllocationsCommand => changeAllocationsCommand ??= new Command<object>(async (parameter) => await ExecuteChangeAllocationsCommand(parameter));

        private ICommand loadFormsCommand;
        public ICommand LoadFormsCommand => loadFormsCommand ??= new Command<object>(async (parameter) => await ExecuteLoadFormsCommand(parameter));

        private ICommand makePaymentCommand;
        public ICommand MakePaymentCommand => makePaymentCommand ??= new Command<object>(async (parameter) => await ExecuteMakePaymentCommand(parameter));

        private ICommand productContentCommand;
        public ICommand ProductContentCommand => productContentCommand ??= new Command<object>(async (parameter) => await ExecuteProductContentCommand(parameter));

        private ICommand requestFundsCommand;
        public ICommand RequestFundsCommand => requestFundsCommand ??= new Command<object>(async (parameter) => await ExecuteRequestFundsCommand(parameter));

        private ICommand seeAllTransactionsCommand;
        public ICommand SeeAllTransactionsCommand => seeAllTransactionsCommand ??= new Command<object>(async (parameter) => await ExecuteSeeAllTransactionsCommand(parameter));

        private ICommand variableProductFeaturesCommand;
        public ICommand VariableProductFeaturesCommand => variableProductFeaturesCommand ??= new Command<object>(async (parameter) => await ExecuteVariableProductFeaturesCommand(parameter));

        private ICommand viewLatestBillStatementCommand;
        public ICommand ViewLatestBillStatementCommand => viewLatestBillStatementCommand ??= new Command<object>(async (parameter) => await ExecuteViewLatestBillStatementCommand(parameter));

        private ICommand viewDocumentCommand;
        /// <summary>
        /// Parameter: the Document tapped on the documents tab.
        /// </summary>
        public ICommand ViewDocumentCommand => viewDocumentCommand ??= new Command<object>(async (parameter) => await ExecuteViewDocumentCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteAddBeneficairyCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteAdditionalBenefitsDetailsCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens change allocations for the current policy.
        /// </summary>
        private async Task ExecuteChangeAllocationsCommand(object parameter)
        {
            if (Navigator.IsBusy) return;
            await Navigator.NavigateTo(PageName.ChangeAllocationsView);
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteLoadFormsCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteMakePaymentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteProductContentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteRequestFundsCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteSeeAllTransactionsCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteVariableProductFeaturesCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteViewLatestBillStatementCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 6 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteViewDocumentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
