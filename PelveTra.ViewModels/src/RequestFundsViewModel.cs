/*
 * Drives a multi-step request for a loan or withdrawal against the customer's current policy. All
 * steps sit on one page, and their panels are switched by visibility flags. Init loads
 * eligibility, limits, loan types, owner address and bank details once, and builds the ordered
 * step list. ShowStep, the Continue command and back navigation all index into that list. Continue
 * moves forward, preparing the amount step for the chosen mode and committing the amount and loan
 * type as it passes them. From the review step, SubmitFundRequest decides whether the request can
 * go straight through (STP), then sends it and shows a success popup or an error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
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
        private string addressLine1;
        private string addressLine2;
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
        /// <summary>
        /// The amount being edited on the amount step, taken from the typed text by
        /// RefreshDeathBenefitCurve. This is the amount that is submitted.
        /// </summary>
        private decimal finalAmount;
        /// <summary>
        /// The committed amount. It is copied from FinalAmount when Continue leaves the amount
        /// step, and it is the fallback when the typed text does not parse.
        /// </summary>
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
        public string AddressLine1 { get => addressLine1; set { addressLine1 = value; OnPropertyChanged(nameof(AddressLine1)); } }
        public string AddressLine2 { get => addressLine2; set { addressLine2 = value; OnPropertyChanged(nameof(AddressLine2)); } }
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
        /// <summary>
        /// "Loan" or "Withdrawal"; IsLoan follows it before the change is raised, as the mode step reads it then.
        /// </summary>
        public string FundMode { get => fundMode; set { fundMode = value; IsLoan = value == LOAN; OnPropertyChanged(nameof(FundMode)); } }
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

        #region Constants
        private const string LOAN = "Loan";
        private const string WITHDRAWAL = "Withdrawal";
        private const string RADIO_ON = "radio_on.png";
        private const string RADIO_OFF = "radio_off.png";
        private const string CHECKBOX_CHECKED = "checkbox_checked.png";
        private const string CHECKBOX_UNCHECKED = "checkbox_unchecked.png";
        private const string GREEN = "#3D9B35";
        private const string ORANGE = "#E07424";
        private const string REQUEST_FUND_ERROR = "We could not send your request. Please try again later.";
        /// <summary>
        /// Transaction types passed to the history call that sums the last fifteen days of fund
        /// activity.
        /// </summary>
        private static readonly string[] FUND_TRANSACTION_TYPES = { "Loan", "Withdrawal" };
        #endregion Constants

        #region Overridable Methods
        /// <summary>
        /// Opens on the policy flagged as current (the policy details page), loads what each step
        /// shows and starts at the warning, or at the mode step when there is no warning.
        /// </summary>
        public override async void Init(params object[] args)
        {
            // Init is async void, so exceptions are caught here. finally clears the loading flag
            // on every path, including the early return.
            try
            {
                base.Init(args);
                PageHeader = "Request Funds";
                PageHeaderLeftButton = "navigate_back_icon.png";
                IsLoading = true;
                // The policy marked IsCurrentPolicy is the one the wizard acts on. A missing
                // customer, missing list or no flagged policy all give null.
                currentPolicy = BusinessFacade.Instance.CurrentCustomer?.PolicyList?.FirstOrDefault(item => item.IsCurrentPolicy);
                if (currentPolicy == null)
                {
                    // With no current policy nothing is loaded and no step is shown.
                    return;
                }

                await LoadFundRequestDetails();
                // The first step is Warning when warnings apply, otherwise Mode; see the list
                // built at the end of LoadFundRequestDetails.
                ShowStep(steps[0]);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RequestFundsView;
        }

        /// <summary>
        /// The header's back and the Previous buttons go to the previous step; from the first step
        /// they leave the page.
        /// </summary>
        protected override async Task ExecuteLeftNavigationCommand()
        {
            // currentStep is always a member of steps, since ShowStep is only given values the
            // list contains. Index 0 is the first step, where back leaves the page.
            var index = steps.IndexOf(currentStep);
            if (index <= 0)
            {
                await base.ExecuteLeftNavigationCommand();
                return;
            }

            // The loan type step is skipped on the way back when a withdrawal is requested.
            var previous = steps[index - 1];
            if (previous == FundRequestStep.LoanType && !HasLoanTypeStep)
            {
                previous = FundRequestStep.Amount;
            }
            ShowStep(previous);
        }
        #endregion Overridable Methods

        #region Fund Request State
        /// <summary>
        /// These public fields are filled by LoadFundRequestDetails and LoadLoanTypes, and read by
        /// the step logic and submission. They raise no change events.
        /// </summary>
        public bool isLoanTypeApplicable;
        public bool isInterestRateVisible;
        public bool isCostBasisOverridden;
        public bool isEligibleForLoan;
        public bool isEligibleForWithdrawal;
        public decimal maxLoanRequestAmount;
        public decimal eligibleAmountForWithdrawal;
        public decimal costBasisAmount;
        public Policy currentPolicy;

        private enum FundRequestStep { Warning, Mode, Amount, LoanType, Disburse, Submit }
        /// <summary>
        /// The ordered steps, rebuilt by LoadFundRequestDetails. LoanType is always listed, and
        /// navigation skips it when HasLoanTypeStep is false.
        /// </summary>
        private readonly List<FundRequestStep> steps = new();
        private FundRequestStep currentStep;
        private bool isEligibleForFunds;
        /// <summary>
        /// Toggled by the disclosure checkbox. It keeps Submit disabled until it is ticked.
        /// </summary>
        private bool hasAcceptedDisclosure;
        private int minLoanAmount;
        private int minWithdrawalAmount;
        private decimal totalFundAmountInLastYear;
        private decimal pastFifteenDaysTransactionsAmount;
        private Party policyOwner;
        private BankAccountDetails bankAccountDetails;
        private RequestFundConfiguration fundConfiguration;

        /// <summary>
        /// A loan with a choice of loan types takes a step of its own.
        /// </summary>
        private bool HasLoanTypeStep => IsLoan && isLoanTypeApplicable;
        #endregion Fund Request State

        #region Fund Request Methods
        /// <summary>
        /// Loads the eligibility, the limits, the loan types, the owner's address and the bank of
        /// record of the current policy.
        /// </summary>
        private async Task LoadFundRequestDetails()
        {
            // PolicyNumber is set first so the page header shows it even while the loads below
            // run.
            PolicyNumber = currentPolicy.PolicyNumber;
            // If a background task for this policy is still running, it is awaited so that the
            // policy data read below is complete.
            if (BusinessFacade.Instance.PolicyTasks != null && BusinessFacade.Instance.PolicyTasks.TryGetValue(currentPolicy.PolicyNumber, out var policyTask) && policyTask != null)
            {
                await policyTask;
            }

            fundConfiguration = await ConfigurationHandler.GetFundConfiguration();
            isEligibleForFunds = await PolicyManagerHandler.IsEligibleForFundRequestBasedOnPolicyDetails(currentPolicy);
            // Both running totals are fetched before the maximums, because the maximum loan and
            // withdrawal calls take them as inputs.
            totalFundAmountInLastYear = await PolicyManagerHandler.GetTotalOnlineFundAmountInLastYear(currentPolicy.PolicyNumber);
            pastFifteenDaysTransactionsAmount = await GetPastFifteenDaysTransactionsAmount();

            minLoanAmount = await PolicyManagerHandler.GetMinimumLoanAmount(currentPolicy);
            // Negative limits are clamped to 0. For example, a computed -150 becomes 0, which then
            // fails any positive minimum in the eligibility check below.
            maxLoanRequestAmount = Math.Max(0, await PolicyManagerHandler.GetMaximumLoanAmount(currentPolicy, totalFundAmountInLastYear, pastFifteenDaysTransactionsAmount));
            minWithdrawalAmount = await PolicyManagerHandler.GetMinimumWithdrawalAmount(currentPolicy);
            eligibleAmountForWithdrawal = Math.Max(0, await PolicyManagerHandler.GetMaximumWithdrawalAmount(currentPolicy, totalFundAmountInLastYear, pastFifteenDaysTransactionsAmount));

            // A mode is offered only when its limit reaches its minimum.
            isEligibleForLoan = isEligibleForFunds && PolicyManagerHandler.IsEligibleForLoanBasedOnPolicyDetails(currentPolicy) && maxLoanRequestAmount >= minLoanAmount;
            isEligibleForWithdrawal = isEligibleForFunds && PolicyManagerHandler.IsEligibleForWithDrawalBasedOnPolicyDetails(currentPolicy) && eligibleAmountForWithdrawal >= minWithdrawalAmount;

            // Must follow the fundConfiguration load, because the loan types come from it.
            await LoadLoanTypes();

            // True whenever the indicator is anything but Constants.Y, including when
            // PolicyDetails is null. It only affects withdrawal alerts at submit time.
            isCostBasisOverridden = currentPolicy.PolicyDetails?.CostBasisIndicator != Constants.Y;
            costBasisAmount = 0;

            policyOwner = PolicyManagerHandler.GetPolicyOwner(currentPolicy);
            var address = policyOwner?.Addresses?.FirstOrDefault();
            AuthorizingSignatureName = policyOwner?.FullName;
            // Joins only the non-blank street lines with a space, so a missing second line leaves
            // no trailing gap.
            AddressLine1 = string.Join(" ", new[] { address?.AddressLine1, address?.AddressLine2 }.Where(line => !string.IsNullOrWhiteSpace(line)));
            // Trimming commas and spaces cleans partial addresses. A city alone gives "Austin, "
            // and becomes "Austin"; all fields empty give ",  " and become empty.
            AddressLine2 = address == null ? string.Empty : $"{address.City}, {address.State} {address.ZipCode}".Trim(',', ' ');

            await PaymentHandler.FetchBankMasterDetails();
            // The out parameters fill bankAccountDetails and the holder name. The boolean result
            // decides whether EFT can be chosen at all.
            HasBankAccount = PaymentHandler.GetBankDetails(currentPolicy.PolicyNumber, out bankAccountDetails, out string accountHolder, out _);
            BankName = bankAccountDetails?.EditBankName;
            AccountNumberMasked = Helpers.MaskAccountNumber(bankAccountDetails?.BankAccountNumber);
            AccountHolder = accountHolder;
            // Runs after HasBankAccount is set, because it reads it. The default is a check to the
            // owner.
            SelectDisburseMethod(false);
            AcceptDisclosureImage = CHECKBOX_UNCHECKED;

            var warnings = fundConfiguration?.LifeWarningContent;
            // A null configuration or null warnings gives an empty list, so the Warning step is
            // left out.
            WarningPoints = warnings?.Cast<object>().ToList() ?? new List<object>();

            steps.Clear();
            // Warnings are shown only for non-annuity policies that have warning text.
            if (!currentPolicy.IsAnnuity && WarningPoints.Count > 0)
            {
                steps.Add(FundRequestStep.Warning);
            }
            steps.AddRange(new[] { FundRequestStep.Mode, FundRequestStep.Amount, FundRequestStep.LoanType, FundRequestStep.Disburse, FundRequestStep.Submit });
        }

        /// <summary>
        /// The configured loan types less the standard loan where the policy does not allow it; a
        /// choice is offered only when more than one is left, else the one left is the loan type.
        /// </summary>
        private async Task LoadLoanTypes()
        {
            // A missing configuration gives an empty list, which leaves no loan type and no loan
            // type step.
            var loanTypes = fundConfiguration?.LoanTypeConfigurations?.LoanTypes ?? new List<LoanType>();
            if (!await PolicyManagerHandler.IsStandardLoanTypeAllowed(currentPolicy))
            {
                // The test is case-insensitive through ToUpper. Names containing "STANDARD" are
                // removed, and null names are kept because `null != true` is true.
                loanTypes = loanTypes.Where(item => item.LoanTypeName?.ToUpper().Contains("STANDARD") != true).ToList();
            }

            LoanTypeList = loanTypes.Select(item => new LoanTypeInfo { Title = item.LoanTypeName, InterestRate = item.InterestRate }).ToList();
            // More than one type means a choice on its own step. Exactly one is preset below. Zero
            // leaves LoanType unset.
            isLoanTypeApplicable = LoanTypeList.Count > 1;
            CanChangeLoanType = isLoanTypeApplicable;
            if (!isLoanTypeApplicable && LoanTypeList.Count == 1)
            {
                LoanType = LoanTypeList[0].Title;
                InterestRate = LoanTypeList[0].InterestRate;
            }
            // The rate is shown up front only when it is fixed by a single preset type and is
            // positive.
            isInterestRateVisible = !isLoanTypeApplicable && InterestRate > 0;
        }

        /// <summary>
        /// Loans and withdrawals of the last fifteen days, which the policy values may not show yet.
        /// </summary>
        private async Task<decimal> GetPastFifteenDaysTransactionsAmount()
        {
            // Asks for loan and withdrawal history of this policy. On any failure the fifteen-day
            // amount counts as 0.
            var response = await PaymentHandler.GetTransactionHistory(new TransactionFilter { PolicyNumber = currentPolicy.PolicyNumber, TransactionTypes = FUND_TRANSACTION_TYPES }, 0, true);
            if (response == null || !response.IsSuccess || response.Result == null)
            {
                return 0;
            }
            // The cutoff is strict. If today is the 20th, the cutoff is the 5th, so items dated
            // the 6th through the 20th count. Absolute values let negative postings add to the
            // total too.
            return response.Result.Where(item => item.TransactionDateFormatted.Date > DateTime.Today.AddDays(-15)).Sum(item => Math.Abs(item.TransactionAmount));
        }

        /// <summary>
        /// Shows one step: its title, its step image, and the buttons below it.
        /// </summary>
        private void ShowStep(FundRequestStep step)
        {
            currentStep = step;
            // Example: a loan with a choice of types has 5 numbered steps, so Disburse is 4 and
            // Submit is 5. A withdrawal has 4, so Disburse is 3 and Submit is 4. Warning is never
            // numbered.
            var total = HasLoanTypeStep ? 5 : 4;
            var number = step switch
            {
                FundRequestStep.Mode => 1,
                FundRequestStep.Amount => 2,
                FundRequestStep.LoanType => 3,
                FundRequestStep.Disburse => HasLoanTypeStep ? 4 : 3,
                _ => total
            };

            IsWarningStepVisible = step == FundRequestStep.Warning;
            IsFundAmountStepVisible = step == FundRequestStep.Amount;
            IsLoanTypeStepVisible = step == FundRequestStep.LoanType;
            IsFundDisburseStepVisible = step == FundRequestStep.Disburse;
            IsSubmitStepVisible = step == FundRequestStep.Submit;
            IsTitleLayoutVisible = step != FundRequestStep.Warning;
            // Relies on the enum order. LoanType, Disburse and Submit count as past the amount, so
            // the chosen amount is shown on those steps.
            IsAmountSelected = step > FundRequestStep.Amount;
            // The warning and amount steps carry their own buttons.
            IsButtonLayoutVisible = step != FundRequestStep.Warning && step != FundRequestStep.Amount;
            // Mode gets a Previous button only when a Warning step comes before it.
            HasPreviousStep = steps.IndexOf(step) > 0;
            ContinueButtonText = step == FundRequestStep.Submit ? "Submit" : "Continue";
            // Entering LoanType with nothing selected, or Submit without the disclosure tick,
            // disables Continue. The Continue command checks this flag before it acts.
            IsContinueButtonDisabled = (step == FundRequestStep.LoanType && !LoanTypeList.Any(item => item.IsSelected))
                                       || (step == FundRequestStep.Submit && !hasAcceptedDisclosure);
            IsLoanTypeAvailable = IsLoan && !string.IsNullOrWhiteSpace(LoanType);
            StepTitle = step switch
            {
                FundRequestStep.Warning => string.Empty,
                FundRequestStep.Mode => "Choose Loan or Withdrawal",
                FundRequestStep.Amount => $"Choose {FundMode} Amount",
                FundRequestStep.LoanType => "Choose Loan Type",
                FundRequestStep.Disburse => "Choose Disburse Method",
                _ => "Review and Submit"
            };
            // Warning and Mode keep whatever step image was last set, since they carry no number.
            if (step != FundRequestStep.Warning && step != FundRequestStep.Mode)
            {
                StepImage = $"step{number}of{total}.png";
            }
            // The mode step lays its options out (and picks the mode) when it becomes visible.
            IsFundModeStepVisible = step == FundRequestStep.Mode;
        }

        /// <summary>
        /// Sets the amount step up for the chosen mode: its limits, the STP threshold and the
        /// minimum as the starting amount.
        /// </summary>
        private async Task InitializeFundAmountStep()
        {
            // Reads IsLoan, so FundMode must be chosen before this runs. Continue on the Mode step
            // calls it only after that.
            MinFundAmount = IsLoan ? minLoanAmount : minWithdrawalAmount;
            MaxFundAmount = IsLoan ? maxLoanRequestAmount : eligibleAmountForWithdrawal;
            // A cent, as the amount field keeps two decimals: the slider's whole-number step is then
            // none, so it does not round the amount sent (FundAmount = FinalAmount) shown after this step.
            SliderStepAmount = 0.01;

            // Amounts above the straight-through limit are reviewed before they are paid.
            var stpConfiguration = fundConfiguration?.StpConfiguration;
            // The threshold is fetched each time the amount step is prepared. SubmitFundRequest
            // later compares the final amount with this same value.
            ThresholdAmount = await PolicyManagerHandler.GetFundRequestLimit(Constants.FundLimitKeys.STP_AMOUNT_LIMIT);
            // A threshold is flagged only when STP is enabled for this mode and some allowed
            // amount can exceed it. For example, a limit of 25,000 with a maximum of 40,000 gives
            // true; with a maximum of 20,000 it gives false.
            HasThreshold = (IsLoan ? stpConfiguration?.IsStpEnabledForLoan : stpConfiguration?.IsStpEnabledForWithdrawal) == true
                           && ThresholdAmount < MaxFundAmount;
            ThresholdMessage = $"{FundMode} requests above {ThresholdAmount.ToAmountFormat()} are reviewed before they are paid, which can take a few more business days.";

            // Prefers the detailed net death benefit and falls back to the policy-level one. The
            // value is stored as invariant text so RefreshDeathBenefitCurve can parse it back.
            var deathBenefit = currentPolicy.PolicyDetails?.NetDeathBenefit ?? currentPolicy.NetDeathBenefit;
            CurrentDeathBenefit = deathBenefit.ToString(CultureInfo.InvariantCulture);
            // The amount starts at the minimum, both as the value and as the formatted entry text.
            FundAmount = FinalAmount = MinFundAmount;
            EntryFundAmount = MinFundAmount.ToAmountFormat();
            InitializeFundsRequestUI = true;
        }

        /// <summary>
        /// Takes the typed amount as the amount requested and draws the death benefit left after it.
        /// </summary>
        public void RefreshDeathBenefitCurve()
        {
            // The text is parsed after the helper strips it and commas are removed, in invariant
            // culture. If it does not parse, the last committed FundAmount is kept.
            FinalAmount = decimal.TryParse(EntryFundAmount?.TrimSpecialCharacters().Replace(",", ""), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal amount) ? amount : FundAmount;
            var currentDeathBenefit = decimal.TryParse(CurrentDeathBenefit, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal current) ? current : 0;
            // Example: a death benefit of 100,000 and a request of 20,000 leave 80,000, so the
            // curve value is 0.8. A request above the benefit leaves 0.
            var newDeathBenefit = Math.Max(0, currentDeathBenefit - FinalAmount);
            DeathBenefit = newDeathBenefit.ToString(CultureInfo.InvariantCulture);
            DeathBenefitCurveValue = currentDeathBenefit > 0 ? (double)(newDeathBenefit / currentDeathBenefit) : 0;
            // Turns orange when the amount exceeds the STP threshold, which means the request will
            // be reviewed.
            DeathBenefitCurveColor = Color.FromArgb(HasThreshold && FinalAmount > ThresholdAmount ? ORANGE : GREEN);
        }

        /// <summary>
        /// The review's "Change" link of the loan type.
        /// </summary>
        public void DisplayLoanTypeStep()
        {
            ShowStep(FundRequestStep.LoanType);
        }

        /// <summary>
        /// The review's "Change" link of the disburse method.
        /// </summary>
        public void DisplayFundDisburseStep()
        {
            ShowStep(FundRequestStep.Disburse);
        }

        private void SelectDisburseMethod(bool isEFT)
        {
            // EFT is possible only with a bank account on record. Without one, a request for EFT
            // still leaves the check selected.
            IsEFTPayment = isEFT && HasBankAccount;
            CheckToOwnerImage = IsEFTPayment ? RADIO_OFF : RADIO_ON;
            EFTToBankImage = IsEFTPayment ? RADIO_ON : RADIO_OFF;
            CanChangeDisburseMethod = HasBankAccount;
        }

        /// <summary>
        /// Sends the request with the checks that decide whether it can go straight through (STP).
        /// </summary>
        private async Task SubmitFundRequest()
        {
            var customer = BusinessFacade.Instance.CurrentCustomer;
            var amount = FinalAmount;
            var systemCodes = await PolicyManagerHandler.GetSTPAllowedSystemCodes();
            var stpConfiguration = fundConfiguration?.StpConfiguration;
            var isPasswordChangedRecently = await PolicyManagerHandler.HasPasswordChangedRecently();
            var isAddressChangeRequested = await PolicyManagerHandler.CheckChangeAddressRequests(currentPolicy.PolicyNumber);
            var isBeneficiaryChangeRequested = await PolicyManagerHandler.CheckChangeBeneficiaryRequests(currentPolicy.PolicyNumber);
            // Uses the threshold fetched by InitializeFundAmountStep.
            var isGreaterThanStpAmount = amount > ThresholdAmount;
            // STP requires all of these: the policy's trimmed, upper-cased system code is in the
            // allowed list; STP is enabled for this mode; the owner's state is allowed for this
            // amount; the amount is at or under the threshold; and no recent password, address or
            // beneficiary change.
            var isStpFlow = systemCodes.Contains(currentPolicy.SystemCode?.Trim().ToUpper())
                            && (IsLoan ? stpConfiguration?.IsStpEnabledForLoan : stpConfiguration?.IsStpEnabledForWithdrawal) == true
                            && await PolicyManagerHandler.IsSTPAllowedState(policyOwner, amount, IsLoan)
                            && !isGreaterThanStpAmount && !isPasswordChangedRecently && !isAddressChangeRequested && !isBeneficiaryChangeRequested;
            var insured = currentPolicy.Insured?.FirstOrDefault();
            // Today's date is sent as month/day/year text in invariant culture, so the device's
            // locale does not change it.
            var effectiveDate = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

            // Email and mobile are the contact info of the customer's first contact of each type.
            // Only the amount field for the chosen mode is filled; the other is sent as 0.
            var fundRequest = new FundRequest
            {
                Username = BusinessFacade.Instance.UserName,
                PartyId = customer?.PartyId,
                OwnerFullName = policyOwner?.FullName,
                InsuredLastname = insured?.LastName,
                InsuredFullName = insured?.FullName,
                ProfileEmail = customer?.Contacts?.FirstOrDefault(item => item.ContactType == "EM")?.ContactInfo,
                ProfileMobilePhone = customer?.Contacts?.FirstOrDefault(item => item.ContactType == "CP")?.ContactInfo,
                PolicyNumber = currentPolicy.PolicyNumber,
                ProductClass = currentPolicy.ProductClass,
                ProductCode = currentPolicy.ProductCode,
                ProductLine = currentPolicy.ProductName,
                SystemCode = currentPolicy.SystemCode,
                CompanyCode = currentPolicy.CompanyCode,
                RequestedType = FundMode,
                InterestRate = IsLoan ? InterestRate.ToString(CultureInfo.InvariantCulture) : null,
                RequestedLoanAmount = IsLoan ? amount : 0,
                RequestedWithdrawalAmount = IsLoan ? 0 : amount,
                PaymentMethod = IsEFTPayment ? "EFT" : "Check",
                IsStpFlow = isStpFlow,
                ShouldSendConfirmationEmail = true,
                ShouldAddRecordInMongoDb = true,
                ShouldAddCustomerTransactionRecord = true,
                RequestALoanAlerts = new RequestFundAlerts
                {
                    IsPolicyInForce = isEligibleForFunds,
                    IsPasswordUpdatedRecently = isPasswordChangedRecently,
                    IsPolicyAddressUpdatedRecently = isAddressChangeRequested,
                    IsChangeBeneficiaryRequestSubmittedRecently = isBeneficiaryChangeRequested,
                    IsCheckPayment = !IsEFTPayment,
                    IsGreaterThanStpAmount = isGreaterThanStpAmount,
                    IsWithdrawalCostBasisConfimrationRequired = !IsLoan && isCostBasisOverridden
                }
            };
            if (IsEFTPayment)
            {
                // bankAccountDetails is set whenever IsEFTPayment is true, because
                // SelectDisburseMethod allows EFT only when the bank lookup succeeded.
                fundRequest.BankID = bankAccountDetails.BankId;
                fundRequest.RoutingNumber = bankAccountDetails.BankRoutingNumber;
                fundRequest.BankName = bankAccountDetails.EditBankName;
                fundRequest.AccountNumber = bankAccountDetails.BankAccountNumber;
                fundRequest.AccountType = bankAccountDetails.AccountType;
                fundRequest.AccountHolderName = AccountHolder;
            }
            if (IsLoan)
            {
                fundRequest.RequestALoanLife = new LifeLoanRequest
                {
                    LoanType = (await PolicyManagerHandler.GetLoanTypeCode(LoanType)).ToString(CultureInfo.InvariantCulture),
                    LoanTypeText = LoanType,
                    TransactionEffectiveDate = effectiveDate,
                    StpAlertAllowedSystemCodes = systemCodes
                };
            }
            else
            {
                fundRequest.RequestAWithdrawal = new WithdrawalRequest
                {
                    TransactionEffectiveDate = effectiveDate,
                    StpAlertAllowedSystemCodes = systemCodes
                };
            }

            var response = await PolicyManagerHandler.SubmitFundRequest(fundRequest);
            // An expired session shows the authentication error instead of the generic request
            // error.
            if (response?.ErrorMessage == SESSION_TIMEOUT)
            {
                DisplayAuthenticationError = true;
                return;
            }
            // Both the call and the result it carries must report success.
            if (response == null || !response.IsSuccess || response.Result?.IsSuccess != true)
            {
                ErrorMessage = REQUEST_FUND_ERROR;
                DisplayError = true;
                return;
            }

            // After success, the entry shows the submitted amount formatted. The step buttons hide
            // behind the success popup.
            EntryFundAmount = amount.ToAmountFormat();
            IsButtonLayoutVisible = false;
            IsFundRequestSuccessVisible = true;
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
        /// Ticks or clears "I have read and understand the Disclosures"; Submit waits for the tick.
        /// </summary>
        private Task ExecuteCheckDisclosureCommand(object parameter)
        {
            hasAcceptedDisclosure = !hasAcceptedDisclosure;
            AcceptDisclosureImage = hasAcceptedDisclosure ? CHECKBOX_CHECKED : CHECKBOX_UNCHECKED;
            // Sets the flag directly; Submit is the step where the checkbox is shown.
            IsContinueButtonDisabled = !hasAcceptedDisclosure;
            return Task.CompletedTask;
        }

        private Task ExecuteCheckToOwnerSelectedCommand(object parameter)
        {
            SelectDisburseMethod(false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the success popup and goes back to the policy.
        /// </summary>
        private async Task ExecuteCloseSuccessPopupCommand(object parameter)
        {
            IsFundRequestSuccessVisible = false;
            // Calls the base navigation so the page is left, not stepped back as the override
            // would do.
            await base.ExecuteLeftNavigationCommand();
        }

        private Task ExecuteEFTToBankSelectedCommand(object parameter)
        {
            SelectDisburseMethod(true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Continue of each step: on to the next step, and from the review the request is sent.
        /// </summary>
        private async Task ExecuteStepContinueCommand(object parameter)
        {
            // Ignores Continue while busy, while loading (including a submit in progress), or
            // while the current step disables it.
            if (Navigator.IsBusy || IsLoading || IsContinueButtonDisabled)
            {
                return;
            }

            try
            {
                switch (currentStep)
                {
                    case FundRequestStep.Warning:
                        ShowStep(FundRequestStep.Mode);
                        break;
                    case FundRequestStep.Mode:
                        // Only a mode the policy is eligible for goes on.
                        if ((IsLoan && isEligibleForLoan) || (!IsLoan && isEligibleForWithdrawal))
                        {
                            await InitializeFundAmountStep();
                            ShowStep(FundRequestStep.Amount);
                        }
                        break;
                    case FundRequestStep.Amount:
                        // Commits the amount typed on this step.
                        FundAmount = FinalAmount;
                        ShowStep(HasLoanTypeStep ? FundRequestStep.LoanType : FundRequestStep.Disburse);
                        break;
                    case FundRequestStep.LoanType:
                        // Safe to take the first selected type here, because entering this step
                        // with nothing selected disabled Continue.
                        var loanType = LoanTypeList.First(item => item.IsSelected);
                        LoanType = loanType.Title;
                        InterestRate = loanType.InterestRate;
                        ShowStep(FundRequestStep.Disburse);
                        break;
                    case FundRequestStep.Disburse:
                        ShowStep(FundRequestStep.Submit);
                        break;
                    case FundRequestStep.Submit:
                        // Setting the loading flag makes the guard above ignore further taps until
                        // finally clears it.
                        IsLoading = true;
                        await SubmitFundRequest();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion Commands
    }
}
