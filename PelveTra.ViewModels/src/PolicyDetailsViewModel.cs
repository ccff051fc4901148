/*
 * Shows one policy, the one flagged as current on the signed-in customer, on a tabbed details
 * page. Init and the tab carousel both go through EnsurePolicyLoaded, so one shared LoadPolicy
 * task waits for the sign-in fetches and then fills the summary, the latest bill or statement
 * link, the context menu and the projections before any tab is filled. PopulatePolicyTabData fills
 * each tab title at most once, recorded in loadedTabs. The documents tab, the latest document link
 * and deep links all read one cached document list. Transactions are paged by the history list's
 * length, and while the page is on screen a reload message either opens a document here or goes
 * back and opens another policy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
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
        /// <summary>
        /// Sent as the retirement age in every projections request, whatever the policy holds.
        /// </summary>
        private const int RETIREMENT_AGE = 65;
        /// <summary>
        /// Passed as the transaction types to GetLoanTransactionsList when the loans tab is filled.
        /// </summary>
        private static readonly string[] loanTransactionTypes = { "Loan", "Loan Repayment" };
        /// <summary>
        /// Set by LoadPolicy from the IsCurrentPolicy flag. It stays null when no policy is
        /// flagged, and then tabs, payments and product content return early.
        /// </summary>
        private Policy currentPolicy;
        /// <summary>
        /// Cached load task: the first caller starts LoadPolicy and every later caller awaits the
        /// same task, so the policy is read and the summary built once for this view model. A later
        /// awaiter sees the same outcome, including any exception it ended with.
        /// </summary>
        private Task policyLoadTask;
        /// <summary>
        /// Titles of the tabs already filled. HashSet.Add returning false is how a repeat visit to
        /// a tab is skipped.
        /// </summary>
        private readonly HashSet<string> loadedTabs = new HashSet<string>();
        /// <summary>
        /// Every document of this policy, newest first. It stays null until a fetch succeeds, so a
        /// failed fetch is asked for again on the next call rather than cached as empty.
        /// </summary>
        private List<Document> allPolicyDocuments;
        /// <summary>
        /// Keeps a second page request from starting while one is in flight, for example when two
        /// scroll-to-end events arrive close together.
        /// </summary>
        private bool isFetchingTransactions;
        /// <summary>
        /// Starts true and turns false once a page comes back empty or the call fails.
        /// LoadTransactionsTab sets it back to true when it builds a fresh list.
        /// </summary>
        private bool hasMoreTransactions = true;
        #endregion Private Members

        #region Properties
        /// <summary>
        /// Every property below stores its value and raises PropertyChanged on each assignment,
        /// even when the value has not changed, so bindings re-read it every time it is set.
        /// </summary>
        public string AccessbilityFundStack { get => accessbilityFundStack; set { accessbilityFundStack = value; OnPropertyChanged(nameof(AccessbilityFundStack)); } }
        public string AccessbiltyLoanStatus { get => accessbiltyLoanStatus; set { accessbiltyLoanStatus = value; OnPropertyChanged(nameof(AccessbiltyLoanStatus)); } }
        public string AccessibilityNextPayment { get => accessibilityNextPayment; set { accessibilityNextPayment = value; OnPropertyChanged(nameof(AccessibilityNextPayment)); } }
        public string AdditionalBenefitsCardImage { get => additionalBenefitsCardImage; set { additionalBenefitsCardImage = value; OnPropertyChanged(nameof(AdditionalBenefitsCardImage)); } }
        public List<ChartData> AllocationsChartData { get => allocationsChartData; set { allocationsChartData = value; OnPropertyChanged(nameof(AllocationsChartData)); } }
        public string BonusAccumulationAccessibilityText { get => bonusAccumulationAccessibilityText; set { bonusAccumulationAccessibilityText = value; OnPropertyChanged(nameof(BonusAccumulationAccessibilityText)); } }
        public double BonusAccumulationValue { get => bonusAccumulationValue; set { bonusAccumulationValue = value; OnPropertyChanged(nameof(BonusAccumulationValue)); } }
        public bool CanChangeAllocations { get => canChangeAllocations; set { canChangeAllocations = value; OnPropertyChanged(nameof(CanChangeAllocations)); } }
        public string CashAvailableForLoan { get => cashAvailableForLoan; set { cashAvailableForLoan = value; OnPropertyChanged(nameof(CashAvailableForLoan)); } }
        /// <summary>
        /// Built in LoadLoansTab from three spans, so the service phone number can be shown in its
        /// own span between two plain text spans.
        /// </summary>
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
        /// <summary>
        /// A copy of the cached documents. ExecuteViewDocumentCommand replaces it with a new copy
        /// so that bindings re-read each document's IsNewDocument flag.
        /// </summary>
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
        /// <summary>
        /// True only while LoadPolicy runs; its finally block clears it even when a step throws.
        /// </summary>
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
        /// <summary>
        /// Grows page by page. Each page is appended by building a new list, and its Count is the
        /// offset for the next page request.
        /// </summary>
        public List<object> TransactionsList { get => transactionsList; set { transactionsList = value; OnPropertyChanged(nameof(TransactionsList)); } }
        public string VariableProductCardImage { get => variableProductCardImage; set { variableProductCardImage = value; OnPropertyChanged(nameof(VariableProductCardImage)); } }
        public string ViewLatestBillStatementLinkText { get => viewLatestBillStatementLinkText; set { viewLatestBillStatementLinkText = value; OnPropertyChanged(nameof(ViewLatestBillStatementLinkText)); } }
        public string WeightedAverageCredit { get => weightedAverageCredit; set { weightedAverageCredit = value; OnPropertyChanged(nameof(WeightedAverageCredit)); } }
        public int WeightedAverageCreditColumn { get => weightedAverageCreditColumn; set { weightedAverageCreditColumn = value; OnPropertyChanged(nameof(WeightedAverageCreditColumn)); } }
        public string WithdrawalAmountEligibility { get => withdrawalAmountEligibility; set { withdrawalAmountEligibility = value; OnPropertyChanged(nameof(WithdrawalAmountEligibility)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Loads the policy flagged IsCurrentPolicy and fills the summary; the other tabs are
        /// filled when they are first shown (PopulatePolicyTabData).
        /// </summary>
        public override async void Init(params object[] args)
        {
            // Init is async void, so no caller can observe an exception; it has to be caught here
            // or it would reach the synchronization context.
            try
            {
                base.Init(args);
                // Set before the awaited load, so the header already has its back icon while the
                // policy is loading.
                PageHeaderLeftButton = "navigate_back_icon.png";
                // Awaits the same task the carousel may already have started. LoadPolicy fetches
                // the documents while it builds the link, so the deep-link lookup below finds them
                // cached.
                await EnsurePolicyLoaded();

                // A deep link to the policy's statements or bills opens the latest one.
                await OpenDeepLinkDocument(args.HasValidItem(true) ? args[0] as string : null);
            }
            catch (Exception ex)
            {
                // Load and document errors are only logged, and the page keeps whatever properties
                // were set before the failure.
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Runs each time the page comes on screen. It marks the page as current, logs the screen
        /// view and takes over the reload messages.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PolicyDetailsView;
            AnalyticsService.LogScreenToGoogleAnalytics("Policy Details");

            // Only the page on screen answers a deep link's reload, with its own or another policy's document.
            WeakReferenceMessenger.Default.Unregister<StringValueChangedMessage>(this);
            WeakReferenceMessenger.Default.Register<StringValueChangedMessage>(this, async (r, m) =>
            {
                // Only the two reload identifiers are handled; any other string message is
                // ignored.
                if (m.Identifier != "statementsreload" && m.Identifier != "billsreload")
                {
                    return;
                }

                // Strips the suffix, so statementsreload becomes statements and billsreload
                // becomes bills, the two names OpenDeepLinkDocument accepts.
                var deepLink = m.Identifier.Replace("reload", "");
                // The message value is compared with the loaded policy's number. Before a policy
                // is loaded the comparison is against null.
                if (m.Value == currentPolicy?.PolicyNumber)
                {
                    await OpenDeepLinkDocument(deepLink);
                }
                else
                {
                    // Another policy's page is opened from the page before, as its card would.
                    await Navigator.NavigateBack();
                    // Runs after the back navigation has finished, with the other policy's number
                    // and the stripped deep-link name.
                    await ExecutePolicyCardCommand(m.Value, deepLink);
                }
            });
        }

        /// <summary>
        /// Pairs with OnAppearing: once the page is off screen it no longer answers reload
        /// messages.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            WeakReferenceMessenger.Default.Unregister<StringValueChangedMessage>(this);
        }
        #endregion Overridable Methods

        #region Policy Details Methods
        private ICommand interestCreditedCommand;
        /// <summary>
        /// Created on first use and reused. The parameter is ignored, and the dates are read from
        /// InterestCreditedStartDate and InterestCreditedEndDate.
        /// </summary>
        public ICommand InterestCreditedCommand => interestCreditedCommand ??= new Command<object>(async (parameter) => await ExecuteInterestCreditedCommand(parameter));

        /// <summary>
        /// The view opens the tabs while Init is still running, so both start the load through this.
        /// </summary>
        private Task EnsurePolicyLoaded() => policyLoadTask ??= LoadPolicy();

        /// <summary>
        /// Reads the current policy, waits for its fetches from sign-in, then fills the summary in
        /// a fixed order. It is reached only through EnsurePolicyLoaded's cached task.
        /// </summary>
        private async Task LoadPolicy()
        {
            // Takes the first policy with IsCurrentPolicy set. With no customer, no policy list or
            // no flagged policy nothing is loaded, and every page property keeps its default.
            currentPolicy = BusinessFacade.Instance.CurrentCustomer?.PolicyList?.FirstOrDefault(item => item.IsCurrentPolicy);
            if (currentPolicy == null)
            {
                return;
            }

            // The loading animation covers the wait for the sign-in tasks and all of the summary
            // work. The finally block turns it off even when a step throws.
            MelleliaGifLoading = true;
            try
            {
                // The details and roles are fetched by the tasks started at sign-in.
                var policyTasks = BusinessFacade.Instance.PolicyTasks;
                // Looks up two tasks: one keyed by the policy number and one keyed PolicyRole. A
                // missing key gives null, and finished tasks are dropped, so only the running ones
                // are waited on.
                var pending = new[] { currentPolicy.PolicyNumber, "PolicyRole" }
                    .Select(key => policyTasks?.GetValueOrDefault(key)).Where(task => task != null && !task.IsCompleted).ToArray();
                if (pending.Length > 0)
                {
                    // Task.WaitAll blocks, so it runs on a pool thread through Task.Run and the
                    // calling thread is not held. A failure in either task surfaces here as an
                    // AggregateException, passes the finally block and ends in Init's catch.
                    await Task.Run(() => Task.WaitAll(pending));
                }

                PageHeader = "Policy Details";
                PolicyNumber = currentPolicy.PolicyNumber;
                ProductType = currentPolicy.ProductClass;
                // These flags are copied before SetSummaryInfo runs, because it reads IsAnnuity
                // and IsSPDAnnuity through these properties.
                IsAnnuity = currentPolicy.IsAnnuity;
                IsVariableAnnuity = currentPolicy.IsVariableAnnuity;
                IsVariableUniversalLife = currentPolicy.IsVariableUniversalLife;
                IsWholeLife = currentPolicy.IsWholeLife;
                IsSPDAnnuity = currentPolicy.IsSPDAnnuity;

                // Must run before SetSummaryContextMenu, which reads the IsPaymentAllowed value
                // computed here.
                SetSummaryInfo();
                SetAgentCardVisibility(PageName.PolicyDetailsView);
                SetTPAAgentCardVisibility(PageName.PolicyDetailsView);
                // The product information link shows only when the configuration returns non-blank
                // content for the policy's product class.
                IsProductInfoVisible = !string.IsNullOrWhiteSpace(await ConfigurationHandler.GetProductContent(currentPolicy.ProductClass));
                // Fetches and caches the policy's documents as a side effect. The documents tab
                // and deep links reuse that cache.
                await SetLatestBillStatementLink();
                await SetSummaryContextMenu();
                // Projections load last, so a slow projections call keeps the loading animation on
                // until it returns.
                await FetchProjections();
            }
            finally
            {
                MelleliaGifLoading = false;
            }
        }

        /// <summary>
        /// The summary card: the payment due (or contributions for an annuity), the returned
        /// payment banner, termination and the value accordions.
        /// </summary>
        private void SetSummaryInfo()
        {
            // May be null. Most of the values below then fall back to the matching value on the
            // policy itself or to zero, but the contribution frequency simply stays null.
            var details = currentPolicy.PolicyDetails;
            IsPolicyInfoVisibile = true;

            var dueDate = GetPaymentDueDate(currentPolicy);
            // Paid up means either the text PAID UP, in any case and with surrounding spaces, or
            // exactly 99999999 as written. For example, " paid up " counts, while a blank due date
            // does not.
            var isPaidUp = !string.IsNullOrWhiteSpace(dueDate) && (dueDate.Trim().ToUpper() == "PAID UP" || dueDate == "99999999");
            var netDue = PolicyManagerHandler.GetNetDue(currentPolicy);
            // dueDays is treated as overdue only when it is above zero.
            var dueDays = PolicyManagerHandler.GetPaymentDueDays(dueDate);

            IsTerminatedLayoutVisible = currentPolicy.IsInactive;
            TerminatedDate = currentPolicy.LastPremiumDate.ToDateFormat();
            // A paid-up policy counts as fully paid only while it is active. An inactive policy
            // shows the terminated layout instead, dated by its last premium date.
            IsPolicyFullyPaid = isPaidUp && !currentPolicy.IsInactive;

            // The payment-due layout needs every one of these: not an annuity, not paid up,
            // active, a positive net due and a non-blank due date. An active term policy with net
            // due 120.50 shows it; the same policy with net due 0 falls through to the not-billed
            // message.
            IsPaymentDueLayoutVisible = !IsAnnuity && !isPaidUp && !currentPolicy.IsInactive && netDue > 0 && !string.IsNullOrWhiteSpace(dueDate);
            NextPaymentDueByText = IsPaymentDueLayoutVisible ? $"Payment due by {dueDate.ToDateFormat()}" : string.Empty;
            NextPaymentDueAmount = netDue.ToAmountFormat();
            IsOverDueLabelVisible = IsPaymentDueLayoutVisible && dueDays > 0;
            // For example, dueDays 1 gives "Your payment is 1 day overdue" and 3 gives "3 days".
            // Zero or negative days show no label, and so does a hidden due layout.
            OverDue = IsOverDueLabelVisible ? $"Your payment is {dueDays} day{(dueDays == 1 ? "" : "s")} overdue" : string.Empty;
            // Screen-reader text that joins the due text and the amount. When the layout is hidden
            // the due text is empty, so only a space and the amount remain.
            AccessibilityNextPayment = $"{NextPaymentDueByText} {NextPaymentDueAmount}";
            // Payment does not depend on an amount being due. It is blocked only for inactive
            // policies, SPD annuities and paid-up policies, and it decides whether the context
            // menu offers Make a Payment.
            IsPaymentAllowed = !currentPolicy.IsInactive && !IsSPDAnnuity && !isPaidUp;
            // Shown exactly when an active, not-paid-up life policy has the due layout hidden, for
            // instance when its net due is zero.
            IsNotBilledMessageVisible = !IsAnnuity && !isPaidUp && !IsPaymentDueLayoutVisible && !currentPolicy.IsInactive;
            NotBilledMessage = IsNotBilledMessageVisible ? "There is no payment due on this policy at this time." : string.Empty;

            // Chained assignment: both contribution flags take IsAnnuity.
            IsAnnuityContributionStackVisible = IsContributionSeparatorVisible = IsAnnuity;
            ContributionFrequency = details?.ContributionFrequency;
            // The frequency is hidden for SPD annuities even when the details carry one.
            IsContributionFrequencyVisible = IsAnnuity && !IsSPDAnnuity && !string.IsNullOrWhiteSpace(ContributionFrequency);
            // Uses the details' contribution amount and falls back to the policy's own amount when
            // the details or their amount are missing.
            TotalContributionMade = (details?.ContributionAmount ?? currentPolicy.ContributionAmount).ToAmountFormat();

            // Only the first returned payment for this policy number is used. The banner shows
            // whenever one exists.
            var returnedPayment = BusinessFacade.Instance.ReturnedPaymentInfoList?.FirstOrDefault(item => item.PolicyNumber == currentPolicy.PolicyNumber);
            HasReturnedPayment = returnedPayment != null;
            // Any legend other than LOAN in any case, including a missing legend, is labelled
            // Premium.
            ReturnedPaymentType = returnedPayment?.PaymentTypeLegend?.ToUpper() == "LOAN" ? "Loan" : "Premium";

            var summaryList = new List<object>();
            // Local helper that captures summaryList. Each call appends one accordion whose help
            // text is looked up by the lower-cased title; for example, Cash Value looks up "cash
            // value".
            void AddAccordian(string title, decimal value)
            {
                var description = GetSummaryDescription(title.ToLower());
                summaryList.Add(new SummaryAccordian
                {
                    Title = title,
                    Value = value.ToAmountFormat(),
                    Description = new FormattedString { Spans = { GetRegularTextSpan(description, "#616365", 14) } },
                    IsVisible = true,
                    AccessibilityExpandCollapse = $"{title} {value.ToAmountFormat()}"
                });
            }
            // An annuity gets accumulated and surrender values. A life policy gets its death
            // benefit, plus its cash value unless it is term life, so the list ends up with one or
            // two entries.
            if (IsAnnuity)
            {
                AddAccordian("Accumulated Value", details?.AccumulatedValue ?? currentPolicy.AccumulatedCashValue);
                AddAccordian("Surrender Value", currentPolicy.CashValue);
            }
            else
            {
                AddAccordian("Death Benefit", details?.NetDeathBenefit ?? currentPolicy.NetDeathBenefit);
                if (!currentPolicy.IsTermLife)
                {
                    AddAccordian("Cash Value", currentPolicy.CashValue);
                }
            }
            SummaryAccordianList = summaryList;
            // The branches above always add at least one entry, so visibility comes down to
            // activity: an inactive policy hides the accordions.
            IsAccordianListVisible = summaryList.Count > 0 && !currentPolicy.IsInactive;

            TotalOutstandingLoan = (details?.TotalLoanPayoff ?? 0).ToAmountFormat();
            // A null details object gives null > 0, which is false, so the loan card stays hidden
            // while the amount above reads as zero.
            IsTotalLoanBalanceCardVisible = details?.TotalLoanPayoff > 0;
        }

        /// <summary>
        /// Returns the help text for an accordion, keyed by its lower-cased title.
        /// </summary>
        private string GetSummaryDescription(string key)
        {
            // Annuities use the annuity help texts; every other policy uses the term texts.
            var tooltips = IsAnnuity ? Constants.UI.ANNUITIES_TOOLTIPS_INFO : Constants.UI.TERM_TOOLTIPS_INFO;
            // A missing key gives an empty description. In a found text, the phrase "See
            // disclosure" is removed wherever it occurs.
            return tooltips.TryGetValue(key, out string description) ? description.Replace("See disclosure", "") : string.Empty;
        }

        /// <summary>
        /// The link to the newest bill (life) or statement (annuity) of the policy's documents.
        /// </summary>
        private async Task SetLatestBillStatementLink()
        {
            // Documents must be present before the lookup. If the fetch fails the cache stays null
            // and the link stays hidden.
            await FetchPolicyDocuments();
            // Annuities look for Annual Statement documents; every other policy looks for Bill
            // documents.
            var documentType = IsAnnuity ? "Annual Statement" : "Bill";
            IsViewLatestBillStatementLinkVisible = GetLatestDocument(documentType) != null;
            ViewLatestBillStatementLinkText = IsAnnuity ? "View Latest Statement" : "View Latest Bill";
        }

        /// <summary>
        /// Opens the newest statement or bill named by a deep link.
        /// </summary>
        private async Task OpenDeepLinkDocument(string deepLink)
        {
            // Any other value, including null when Init had no arguments, opens nothing.
            if (deepLink == "statements" || deepLink == "bills")
            {
                // When no document of that type exists, null reaches ExecuteViewDocumentCommand,
                // whose type check returns without navigating.
                await ExecuteViewDocumentCommand(GetLatestDocument(deepLink == "bills" ? "Bill" : "Annual Statement"));
            }
        }

        /// <summary>
        /// Newest document of one type from the cache, or null when nothing is cached or nothing
        /// matches.
        /// </summary>
        private Document GetLatestDocument(string documentType)
        {
            // Dates are parsed with ToDate and sorted newest first. OrderByDescending is stable,
            // so documents with the same date keep their cached order.
            return allPolicyDocuments?.Where(doc => doc.DocumentType == documentType).OrderByDescending(doc => doc.DocumentDate.ToDate()).FirstOrDefault();
        }

        /// <summary>
        /// Fills allPolicyDocuments at most once per successful fetch from the correspondence
        /// service.
        /// </summary>
        private async Task FetchPolicyDocuments()
        {
            // Only a successful fetch fills the cache, so a call after a failure asks the server
            // again.
            if (allPolicyDocuments != null)
            {
                return;
            }

            var response = await PolicyManagerHandler.GetCorrespondenceDocs(currentPolicy);
            if (response == null || !response.IsSuccess)
            {
                // A session timeout raises the shared authentication error. Other failures just
                // leave the cache null.
                if (response?.ErrorMessage == SESSION_TIMEOUT)
                {
                    DisplayAuthenticationError = true;
                }
                return;
            }

            // Keeps only the groups for this policy, flattens their Docs (a null Docs counts as
            // empty) and orders them newest first. With no groups at all the cache becomes an
            // empty list rather than null, so it is not fetched again.
            allPolicyDocuments = response.Result.Documents?.Where(item => item.PolicyNumber == currentPolicy.PolicyNumber)
                .SelectMany(item => item.Docs ?? new List<Document>()).OrderByDescending(doc => doc.DocumentDate.ToDate()).ToList() ?? new List<Document>();
            // A document stays new until it has been opened on this device.
            allPolicyDocuments.ForEach(doc => doc.IsNewDocument = doc.IsNewDocument && doc.DocumentType != "EFT Letters" && !ConfigurationHandler.HasPolicyDocumentViewed(doc.DocumentID));
        }

        /// <summary>
        /// The actions of the summary's context menu; each opens another job's page.
        /// </summary>
        private async Task SetSummaryContextMenu()
        {
            var menuItems = new List<string>();
            // Inactive, no-info and restricted policies get an empty menu, and the menu is hidden.
            if (currentPolicy.IsInactive || currentPolicy.IsNoInfo || currentPolicy.IsRestricted)
            {
                SummaryContextMenuItemList = menuItems;
                HasSummaryContextMenu = false;
                return;
            }

            // Items are added in a fixed order. OnContextMenuItemSelected matches these exact
            // strings, so both places must change together.
            if (IsPaymentAllowed)
            {
                menuItems.Add("Make a Payment");
            }
            // HasAllocations is tested first; because && short-circuits, the configuration and
            // eligibility calls are skipped for a policy without allocations.
            if (FundAllocationsHandler.HasAllocations(currentPolicy) && await IsAllocationChangeAllowed())
            {
                menuItems.Add("Change Allocations");
            }
            // A BusinessValidationFlag of Y, ignoring case and spaces, offers the beneficiary
            // change.
            if (currentPolicy.BusinessValidationFlag?.Trim().ToUpper() == "Y")
            {
                menuItems.Add("Change Beneficiaries");
            }
            // Request Funds needs fund-request eligibility plus either loan or withdrawal
            // eligibility. LoadLoansTab combines the same three checks.
            if (await PolicyManagerHandler.IsEligibleForFundRequestBasedOnPolicyDetails(currentPolicy)
                && (PolicyManagerHandler.IsEligibleForLoanBasedOnPolicyDetails(currentPolicy) || PolicyManagerHandler.IsEligibleForWithDrawalBasedOnPolicyDetails(currentPolicy)))
            {
                menuItems.Add("Request Funds");
            }

            SummaryContextMenuItemList = menuItems;
            // The menu shows only when at least one action passed its check.
            HasSummaryContextMenu = menuItems.Count > 0;
        }

        /// <summary>
        /// An allocation change is offered when the policy is eligible; for an annuity on LSWVTG only
        /// while the configuration enables annuity changes.
        /// </summary>
        private async Task<bool> IsAllocationChangeAllowed()
        {
            // The configuration is read up front, but it matters only for the LSWVTG system code.
            var configuration = await ConfigurationHandler.GetCustomerAppMasterConfiguration(false);
            // Needs loaded PolicyDetails and handler eligibility. Any system code other than
            // LSWVTG then passes, while LSWVTG also needs the annuity flag to be exactly true, so
            // a missing configuration denies it.
            return currentPolicy.PolicyDetails != null && await FundAllocationsHandler.IsEligibleForAllocationChange(currentPolicy)
                   && (currentPolicy.SystemCode?.Trim().ToUpper() != "LSWVTG" || configuration?.ChangeAllocationConfiguration?.IsAnnuityChangeAllocationsEnabled == true);
        }

        /// <summary>
        /// The guaranteed lifetime income projections, for a policy with that rider.
        /// </summary>
        private async Task FetchProjections()
        {
            var riderDetail = PolicyManagerHandler.GetRiderDetailInfo(currentPolicy.PolicyDetails);
            // The rider must be GLIR and active; otherwise no request is made and the section
            // stays hidden.
            IsGLIRProjectionsVisible = riderDetail.IsGLIR && riderDetail.IsActive;
            if (!IsGLIRProjectionsVisible)
            {
                return;
            }

            IsProjectionsLoading = true;
            try
            {
                // The request sends the details' contribution amount as the monthly income and the
                // fixed retirement age.
                var response = await PolicyManagerHandler.GetProjectionsData(new ProjectionsRequest
                {
                    PolicyNumber = currentPolicy.PolicyNumber,
                    CompanyCode = currentPolicy.CompanyCode,
                    MonthlyIncome = currentPolicy.PolicyDetails.ContributionAmount,
                    RetirementAge = RETIREMENT_AGE,
                    PolicyIssueDate = currentPolicy.PolicyDetails.PolicyIssueDate,
                    RBPlanCode = currentPolicy.PlanCode,
                    PolicyIssueState = currentPolicy.PolicyIssueState
                });
                // A failed or null response clears Projections, which also hides the section, so
                // after this point a visible section has data.
                Projections = response?.IsSuccess == true ? response.Result : null;
                IsGLIRProjectionsVisible = Projections != null;
            }
            finally
            {
                // Cleared in finally so the projections spinner stops even when the request
                // throws.
                IsProjectionsLoading = false;
            }
        }

        /// <summary>
        /// Loads the interest credited between the two date properties and fills the interest
        /// figures.
        /// </summary>
        private async Task ExecuteInterestCreditedCommand(object parameter)
        {
            try
            {
                // Both dates must be in the "dd MMM, yyyy" form that LoadAllocationsTab writes.
                // Other text throws FormatException and null throws ArgumentNullException; both
                // are caught below, which marks the figures unavailable.
                var startDate = DateTime.ParseExact(InterestCreditedStartDate, "dd MMM, yyyy", CultureInfo.InvariantCulture);
                var endDate = DateTime.ParseExact(InterestCreditedEndDate, "dd MMM, yyyy", CultureInfo.InvariantCulture);
                // A start after the end clears both figures and skips the service call.
                if (startDate > endDate)
                {
                    InterestEarned = WeightedAverageCredit = string.Empty;
                    return;
                }

                // Dates are sent to the service as yyyyMMdd strings.
                var response = await FundAllocationsHandler.FetchInterestCreditedInformation(new InterestCreditedRequest
                {
                    PolicyNumber = currentPolicy.PolicyNumber,
                    SystemCode = currentPolicy.SystemCode,
                    StartDate = startDate.ToString("yyyyMMdd"),
                    EndDate = endDate.ToString("yyyyMMdd")
                });
                // Needs a successful response with a result; otherwise the method stops before any
                // figure is updated.
                IsInterestCreditedAvailable = response?.IsSuccess == true && response.Result != null;
                if (!IsInterestCreditedAvailable)
                {
                    return;
                }

                InterestEarned = response.Result.TotalInterestEarnedPolicylevel.ToAmountFormat();
                // Two decimals in the current culture; for example, 3.456 becomes 3.46%.
                WeightedAverageCredit = $"{response.Result.CreditInterestpercentagePolicylevel:0.00}%";
                // The weighted average shows only for policies that are not annuities. The column
                // indices put interest earned first and the average second.
                IsWeightedAverageCreditVisible = !IsAnnuity;
                InterestEarnedColumn = 0;
                WeightedAverageCreditColumn = 1;
                NextInterestCreditedDate = response.Result.NextInterestCreditedDate.ToDateFormat();
                // The next credited date shows only when the formatted date is not blank.
                IsNextInterestCreditedDateVisible = !string.IsNullOrWhiteSpace(NextInterestCreditedDate);
            }
            catch (Exception ex)
            {
                IsInterestCreditedAvailable = false;
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Fills a tab the first time the carousel shows it.
        /// </summary>
        public async Task PopulatePolicyTabData(string tabTitle)
        {
            try
            {
                // Waits for the shared load, so a tab selected before Init finishes is filled from
                // the loaded policy rather than from nothing.
                await EnsurePolicyLoaded();
                // The empty-state text is set on every call, before the already-filled check, so
                // returning to a tab still restores its own message. Any tab other than DOCUMENTS
                // gets the transactions text.
                EmptyDataText = tabTitle == "DOCUMENTS" ? "No documents available" : "No transactions available";
                // loadedTabs.Add both tests and marks the tab, so it has to be last in the
                // condition. A null policy or a blank title returns before Add runs, so a later
                // call can still fill that tab.
                if (currentPolicy == null || string.IsNullOrWhiteSpace(tabTitle) || !loadedTabs.Add(tabTitle))
                {
                    return;
                }

                // Titles must match exactly, in capitals. An unknown title is marked as filled and
                // does nothing.
                switch (tabTitle)
                {
                    case "DETAILS":
                        LoadDetailsTab();
                        break;
                    case "TRANSACTIONS":
                        await LoadTransactionsTab();
                        break;
                    case "LOAN":
                        await LoadLoansTab();
                        break;
                    case "ALLOCATIONS":
                        await LoadAllocationsTab();
                        break;
                    case "BENEFICIARIES":
                        LoadBeneficiariesTab();
                        break;
                    case "DOCUMENTS":
                        await LoadDocumentsTab();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Builds the coverage details and resets both expandable cards.
        /// </summary>
        private void LoadDetailsTab()
        {
            DetailInfo = PolicyManagerHandler.GetCoverageDetails(currentPolicy);
            // Both cards start with the expand icon, matching the false visibility flags that
            // their toggle commands flip.
            AdditionalBenefitsCardImage = "expand_icon.png";
            VariableProductCardImage = "expand_icon.png";
            // The variable product features card applies only to variable annuities and variable
            // universal life.
            IsVariableProductFeaturesVisible = IsVariableAnnuity || IsVariableUniversalLife;
        }

        /// <summary>
        /// Loads the payments still processing, then the first page of history, with the spinner
        /// covering both.
        /// </summary>
        private async Task LoadTransactionsTab()
        {
            IsTransactionsLoading = true;
            try
            {
                // A failed bank master fetch leaves the processing list empty rather than null.
                var bankMaster = await PaymentHandler.FetchBankMasterDetails();
                CurrentTransactionsList = bankMaster?.IsSuccess == true
                    ? PaymentHandler.GetPaymentsUnderProcessing(currentPolicy, bankMaster.Result)?.Cast<object>().ToList() ?? new List<object>()
                    : new List<object>();
                // A fresh list and a reset flag make the next fetch start at offset zero. That
                // fetch returns early while TransactionsList is null, so the list has to exist
                // first.
                TransactionsList = new List<object>();
                hasMoreTransactions = true;
                await FetchNextTransactionsHistoryRecordSet();
            }
            finally
            {
                IsTransactionsLoading = false;
                // Set in finally, so it reflects whatever has loaded even after an exception: true
                // when either list has items.
                IsTransactionsAvailable = CurrentTransactionsList.HasValidItem() || TransactionsList.HasValidItem();
            }
        }

        /// <summary>
        /// The next page of the policy's transaction history, when the tab is scrolled to its end.
        /// </summary>
        public async Task FetchNextTransactionsHistoryRecordSet()
        {
            // Returns early while a page is in flight, after the end has been reached, before a
            // policy is loaded, or before the tab has created the list.
            if (isFetchingTransactions || !hasMoreTransactions || currentPolicy == null || TransactionsList == null)
            {
                return;
            }

            isFetchingTransactions = true;
            try
            {
                // The current count is the offset. For example, if each page returned 20 items,
                // the third request would start at 40.
                var response = await PaymentHandler.GetTransactionHistory(new TransactionFilter { PolicyNumber = currentPolicy.PolicyNumber }, TransactionsList.Count);
                // An empty page or any failure ends paging until LoadTransactionsTab resets the
                // flag.
                if (response == null || !response.IsSuccess || !response.Result.HasValidItem())
                {
                    hasMoreTransactions = false;
                    if (response?.ErrorMessage == SESSION_TIMEOUT)
                    {
                        DisplayAuthenticationError = true;
                    }
                    return;
                }

                // Concatenation builds a new list, so the setter fires and the bound view redraws
                // with every item so far.
                TransactionsList = TransactionsList.Concat(response.Result).ToList();
                IsTransactionsAvailable = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Cleared in finally so an exception does not block later pages.
                isFetchingTransactions = false;
            }
        }

        /// <summary>
        /// Fills the loan figures, loan history, fund-request eligibility and cash availability
        /// from the policy details.
        /// </summary>
        private async Task LoadLoansTab()
        {
            var details = currentPolicy.PolicyDetails;
            // A missing loan list counts as empty.
            var loans = details?.LoansList ?? new List<Loan>();

            // An annuity lists its loans; a life policy shows one loan balance.
            LoansList = loans.Cast<object>().ToList();
            IsLoansRepeaterViewVisible = IsAnnuity && loans.Count > 0;
            // A life policy shows its active-loan card only for a positive loan payoff; null
            // details compare as false.
            IsLoanActive = !IsAnnuity && details?.LoanPayoff > 0;
            LoanBalanceAmount = (details?.LoanPayoff ?? 0).ToAmountFormat();
            LoanPayoff = (details?.TotalLoanPayoff ?? 0).ToAmountFormat();
            LoanAccruedInterest = (details?.LoanAccruedInterest ?? 0).ToAmountFormat();
            IsLoanAccruedInterestVisible = details?.LoanAccruedInterest > 0;
            // The rate of the first active loan, in its default ToString form. With no active loan
            // it stays null and the rate is hidden.
            LoanInterestRate = loans.FirstOrDefault(loan => loan.IsActive)?.LoanIntrestRate.ToString();
            IsLoanInterestRateVisible = !string.IsNullOrWhiteSpace(LoanInterestRate);
            LoanInterestStatus = details?.LastLoanInterestStatus;
            NextLoanInterestDueDate = details?.NextPaymentDate.ToDateFormat();
            NextLoanInterestDueAmount = (details?.NextLoanInterestDueAmount ?? 0).ToAmountFormat();
            IsTotalOutstandingLoanVisible = details?.TotalLoanPayoff > 0;

            // A null loan history becomes an empty list, which hides the history section.
            var loanTransactions = await PaymentHandler.GetLoanTransactionsList(currentPolicy.PolicyNumber, loanTransactionTypes);
            LoanTransactionsList = loanTransactions?.Cast<object>().ToList() ?? new List<object>();
            IsLoanTransactionsHistoryVisible = LoanTransactionsList.Count > 0;

            // Fund-request eligibility gates both loan and withdrawal, the same rule as the
            // Request Funds menu item.
            IsEligibleForFunds = await PolicyManagerHandler.IsEligibleForFundRequestBasedOnPolicyDetails(currentPolicy);
            IsEligibleForLoan = IsEligibleForFunds && PolicyManagerHandler.IsEligibleForLoanBasedOnPolicyDetails(currentPolicy);
            IsEligibleForWithdrawal = IsEligibleForFunds && PolicyManagerHandler.IsEligibleForWithDrawalBasedOnPolicyDetails(currentPolicy);
            // The ineligible message shows only when the policy passes the fund-request check but
            // qualifies for neither a loan nor a withdrawal. A policy that fails the check shows
            // none of these three states.
            IsIneligibleForLoanOrWithdrawal = IsEligibleForFunds && !IsEligibleForLoan && !IsEligibleForWithdrawal;
            LoanOrWithdrawalIneligibleError = "This policy is not eligible for a loan or withdrawal online.";

            // Null details give zero cash, so IsCashAvailableForFundRequest is false.
            var cashAvailable = details?.ValueAvailableForCashLoan ?? 0;
            IsCashAvailableForFundRequest = cashAvailable > 0;
            CashAvailableForLoan = cashAvailable.ToAmountFormat();
            // Loan eligibility shows the maximum loanable amount, and withdrawal eligibility shows
            // the available cash figure.
            LoanAmountEligibility = (details?.MaxLoanableAmount ?? 0).ToAmountFormat();
            WithdrawalAmountEligibility = cashAvailable.ToAmountFormat();
            CashUnavaialbleError = new FormattedString
            {
                Spans =
                {
                    GetRegularTextSpan("There is no cash available for a loan or withdrawal on this policy. For questions, please call us at ", "#616365", 14),
                    GetServicePhoneSpan(SERVICE_PHONE_NUMBER),
                    GetRegularTextSpan(".", "#616365", 14)
                }
            };
        }

        /// <summary>
        /// Fills the fund list, chart, calendar range and interest figures, with the spinner on
        /// throughout.
        /// </summary>
        private async Task LoadAllocationsTab()
        {
            IsAllocationsLoading = true;
            try
            {
                // A null fund list becomes empty. The chart builder receives an
                // ObservableCollection copy of the same funds.
                var funds = FundAllocationsHandler.GetFundAllocationsList(currentPolicy) ?? new List<FundAllocationInfo>();
                FundInfoList = funds.Cast<object>().ToList();
                AllocationsChartData = FundAllocationsHandler.GetAllocationsChartData(new ObservableCollection<FundAllocationInfo>(funds));
                // Uses the details' accumulated value and falls back to the policy's accumulated
                // cash value.
                TotalCash = (currentPolicy.PolicyDetails?.AccumulatedValue ?? currentPolicy.AccumulatedCashValue).ToAmountFormat();
                ShowIndexStrategyDisclosure = currentPolicy.IsIndexUniversalLife;
                // Same eligibility rule as the Change Allocations menu item.
                CanChangeAllocations = await IsAllocationChangeAllowed();

                // The calendar offers the days from the policy's issue to today.
                var issueDate = currentPolicy.PolicyDetails?.PolicyIssueDate;
                // Without an issue date the calendar reaches back one year from today.
                CalendarMinimumDate = string.IsNullOrWhiteSpace(issueDate) ? DateTime.Today.AddYears(-1) : issueDate.ToDate();
                CalendarMaximumDate = DateTime.Today;

                // Interest credited over the last year until the dates are changed on the calendar.
                InterestCreditedEndDate = DateTime.Today.ToDateString("dd MMM, yyyy");
                // The start is one year before today in the same text form, so
                // ExecuteInterestCreditedCommand can parse both dates back.
                InterestCreditedStartDate = DateTime.Today.AddYears(-1).ToDateString("dd MMM, yyyy");
                // Awaited inside the try, so IsAllocationsLoading stays on until the interest
                // figures arrive.
                await ExecuteInterestCreditedCommand(null);
            }
            finally
            {
                IsAllocationsLoading = false;
            }
        }

        /// <summary>
        /// Splits the beneficiaries into primary and contingent lists.
        /// </summary>
        private void LoadBeneficiariesTab()
        {
            var beneficiaries = currentPolicy.BeneficiaryDetails ?? new List<Beneficiary>();
            // The type is compared trimmed and upper-cased, so " primary " counts as primary.
            // Every other type, including a missing one, goes to the contingent list.
            PrimaryBeneficiaryList = beneficiaries.Where(item => item.BeneficiaryType?.Trim().ToUpper() == "PRIMARY").Cast<object>().ToList();
            ContingentBeneficiaryList = beneficiaries.Where(item => item.BeneficiaryType?.Trim().ToUpper() != "PRIMARY").Cast<object>().ToList();
            // Only the contingent section has a visibility flag; the primary list is bound as it
            // is.
            IsContingentBeneficiaryListVisible = ContingentBeneficiaryList.Count > 0;
        }

        /// <summary>
        /// Shows the cached documents, fetching them only if LoadPolicy's fetch failed.
        /// </summary>
        private async Task LoadDocumentsTab()
        {
            await FetchPolicyDocuments();
            // A copy of the cache, so the view and the cache hold separate lists that share the
            // same Document objects.
            PolicyDocumentList = allPolicyDocuments?.ToList() ?? new List<Document>();
            HasPolicyDocuments = PolicyDocumentList.Count > 0;
        }

        /// <summary>
        /// The summary's context menu: each action opens its page.
        /// </summary>
        public async Task OnContextMenuItemSelected(string menuItem)
        {
            // Matches the exact strings built by SetSummaryContextMenu; an unknown string does
            // nothing.
            switch (menuItem)
            {
                case "Make a Payment":
                    await ExecuteMakePaymentCommand(null);
                    break;
                case "Change Allocations":
                    await ExecuteChangeAllocationsCommand(null);
                    break;
                case "Change Beneficiaries":
                    await ExecuteAddBeneficairyCommand(null);
                    break;
                case "Request Funds":
                    await ExecuteRequestFundsCommand(null);
                    break;
            }
        }
        #endregion Policy Details Methods

        #region Commands
        private ICommand addBeneficairyCommand;
        /// <summary>
        /// Each command below is created on first use and reused, and awaits its Execute method.
        /// Every parameter except the document's is ignored.
        /// </summary>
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

        private async Task ExecuteAddBeneficairyCommand(object parameter)
        {
            // Navigator.IsBusy turns a second tap during a navigation into a no-op; the same guard
            // appears in the navigating commands below.
            if (Navigator.IsBusy)
            {
                return;
            }
            await Navigator.NavigateTo(PageName.ChangeBeneficiariesView);
        }

        /// <summary>
        /// Flips the additional benefits card and swaps its icon. It has no async work, so it
        /// returns a completed task.
        /// </summary>
        private Task ExecuteAdditionalBenefitsDetailsCommand(object parameter)
        {
            IsAdditionalBenefitsDetailVisible = !IsAdditionalBenefitsDetailVisible;
            AdditionalBenefitsCardImage = IsAdditionalBenefitsDetailVisible ? "collapse_icon.png" : "expand_icon.png";
            return Task.CompletedTask;
        }

        private async Task ExecuteChangeAllocationsCommand(object parameter)
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            await Navigator.NavigateTo(PageName.ChangeAllocationsView);
        }

        private async Task ExecuteLoadFormsCommand(object parameter)
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            // Opens the web forms page with the Forms argument.
            await Navigator.NavigateTo(PageName.WebFormsView, "Forms");
        }

        private async Task ExecuteMakePaymentCommand(object parameter)
        {
            // Returns without a loaded policy or while a navigation is running.
            if (currentPolicy == null || Navigator.IsBusy)
            {
                return;
            }

            IsLoading = true;
            try
            {
                var response = await PaymentHandler.GetPaymentInfoList();
                // Narrows every payment item to this policy and puts PREMIUM DUE first. For
                // example, entries of another type followed by PREMIUM DUE give PREMIUM DUE; with
                // no PREMIUM DUE entry, the stable OrderBy keeps the first entry in the returned
                // order.
                var paymentInfo = response?.IsSuccess == true
                    ? response.Result?.Where(p => p.PolicyNumber == currentPolicy.PolicyNumber).OrderBy(p => p.PaymentType == "PREMIUM DUE" ? 0 : 1).FirstOrDefault()
                    : null;
                // No matching entry, including a failed call, shows the response's error message.
                // That message may be null when the call succeeded but had no entry for this
                // policy.
                if (paymentInfo == null)
                {
                    ErrorMessage = response?.ErrorMessage;
                    DisplayError = true;
                    return;
                }

                // The chosen item is flagged as a make-payment and not as a new automatic payment
                // before it is passed to the payment page.
                paymentInfo.IsMakePayment = true;
                paymentInfo.IsNewAutoPayment = false;
                await Navigator.NavigateTo(PageName.ProcessPaymentView, paymentInfo, "make-payment");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Cleared in finally, so the indicator stops after an error and after the early
                // return above.
                IsLoading = false;
            }
        }

        private async Task ExecuteProductContentCommand(object parameter)
        {
            if (currentPolicy == null || Navigator.IsBusy)
            {
                return;
            }
            // Passes the product class, the same key LoadPolicy used to decide whether the link is
            // shown.
            await Navigator.NavigateTo(PageName.ProductContentView, currentPolicy.ProductClass);
        }

        private async Task ExecuteRequestFundsCommand(object parameter)
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            await Navigator.NavigateTo(PageName.RequestFundsView);
        }

        private async Task ExecuteSeeAllTransactionsCommand(object parameter)
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            await Navigator.NavigateTo(PageName.PaymentsView);
        }

        private Task ExecuteVariableProductFeaturesCommand(object parameter)
        {
            // Flips the variable product details card and swaps its icon; like the benefits
            // toggle, it returns a completed task.
            IsVariableProductDetailsVisible = !IsVariableProductDetailsVisible;
            VariableProductCardImage = IsVariableProductDetailsVisible ? "collapse_icon.png" : "expand_icon.png";
            return Task.CompletedTask;
        }

        private async Task ExecuteViewLatestBillStatementCommand(object parameter)
        {
            // Same type choice as SetLatestBillStatementLink. A missing document makes the view
            // command return without navigating.
            await ExecuteViewDocumentCommand(GetLatestDocument(IsAnnuity ? "Annual Statement" : "Bill"));
        }

        private async Task ExecuteViewDocumentCommand(object parameter)
        {
            // Needs a Document parameter; null or any other object returns without navigating.
            if (parameter is not Document document || Navigator.IsBusy)
            {
                return;
            }

            // Clears the flag on the shared instance, which the cached list also holds, so later
            // copies keep it cleared.
            document.IsNewDocument = false;
            // Assigning a fresh copy raises PropertyChanged, so the list redraws with the cleared
            // flag. A null list stays null.
            PolicyDocumentList = PolicyDocumentList?.ToList();
            // The PDF page receives the document's ID and name.
            await Navigator.NavigateTo(PageName.ShowPdfView, document.DocumentID, document.DocumentName);
        }

        #endregion Commands
    }
}
