/*
 * Drives a multi-step screen for changing how a policy's funds are split across strategies, for
 * both life and annuity policies. Init resolves the policy, waits for its background details load,
 * and fills the strategy list and options from the life or annuity loader. Step 1 checks that the
 * strategies total 100. A life policy with the FAVE rider then goes to step 2 to pick an election.
 * Both paths end in a review (step 3) built by ShowSummary, and Submit posts it through
 * FundAllocationsHandler. The loaded values are kept in the existing* fields, so the change checks
 * and the life post can compare new values with old.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// Changes how a policy's value and future premiums are split across funds (with the allocation options and the FAVE rider), then reviews and submits the change.
    /// </summary>
    public class ChangeAllocationsViewModel : BaseViewModel
    {
        #region Constants
        /// <summary>
        /// Compared with the policy's SystemCode after trimming and upper-casing, so case and
        /// padding in the policy data do not matter.
        /// </summary>
        private const string ANNUITY_SYSTEM_CODE = "LSWVTG";
        /// <summary>
        /// Compared with a template's options after each option is trimmed and upper-cased, so
        /// "Existing Values" in the configuration matches.
        /// </summary>
        private const string EXISTING_VALUES_OPTION = "EXISTING VALUES";
        private const string FUTURE_PREMIUMS_OPTION = "FUTURE PREMIUMS";
        private const string FAVE_RIDER = "FAVE";
        /// <summary>
        /// SARStatus codes. Loading reads them into the two switches, and GetSARStatus maps the
        /// switches back to a code.
        /// </summary>
        private const string SAR_ON_NEW = "Y";
        private const string SAR_ON_NEW_AND_RENEWING = "R";
        private const string SAR_OFF = "N";
        /// <summary>
        /// Hex strings for TotalAllocationColor: the first when the total is exactly 100, the
        /// second otherwise.
        /// </summary>
        private const string TOTAL_COLOR = "#202020";
        private const string TOTAL_ERROR_COLOR = "#D0021B";
        /// <summary>
        /// Messages put in ErrorText by the two Continue commands when a check fails.
        /// </summary>
        private const string NO_CHANGES_ERROR = "You have not made any changes to your allocations.";
        private const string NO_CHANGE_TYPE_ERROR = "Please select at least one allocation change type.";
        private const string NO_FAVE_OPTION_ERROR = "Please select a FAVE option.";

        /// <summary>
        /// The FAVE rider's options, longest first, so that a rider type ending in "Enhancer Plus"
        /// is not read as "Enhancer".
        /// </summary>
        private static readonly string[] FaveRiderOptions = { "Enhancer Max", "Enhancer Plus", "Enhancer" };
        #endregion Constants

        #region Private Members
        /// <summary>
        /// Set once in Init. Submit returns at once while it is null.
        /// </summary>
        private Policy currentPolicy;
        /// <summary>
        /// Election read from the rider type at load. HasChanges compares against it, and the life
        /// post sends it as the old election.
        /// </summary>
        private string existingFaveRider;
        /// <summary>
        /// SARStatus as loaded, kept apart from the bound switches so that
        /// HasSystematicAllocationChanges and GetSARChanges can report old and new values.
        /// </summary>
        private bool existingNewAllocationActivated;
        private bool existingRenewAllocationActivated;
        private string allocationOptionsSummaryTitle;
        private string errorText;
        private string faveEnhancerImage;
        private string faveEnhancerMaxImage;
        private string faveEnhancerPlusImage;
        private string faveRider;
        private ObservableCollection<FundAllocationItem> fundAllocationList;
        private bool isAllocationOptionsSummaryVisible;
        private bool isAnnuity;
        private bool isChangeAllocationsStep1Visible;
        private bool isChangeAllocationsStep2Visible;
        private bool isChangeAllocationsStep3Visible;
        private bool isChangeAllocationsSuccessPopupVisible;
        private bool isExistingOptionActivated;
        private bool isExistingOptionAvailable;
        private bool isFaveRiderSelectionVisible;
        private bool isFaveRiderSummaryVisible;
        private bool isFundAllocationSummaryVisible;
        private bool isFutureOptionActivated;
        private bool isFutureOptionAvailable;
        private bool isLifeAllocationOptionsVisible;
        private bool isNewAllocationActivated;
        private bool isRenewAllocationActivated;
        private bool isSummarySeparator1Visible;
        private bool isSummarySeparator2Visible;
        private bool isTotalAllocationAlertVisible;
        private string policyNumber;
        private string step1Image;
        private string step2Image;
        private int totalAllocation;
        private string totalAllocationColor;
        private List<object> updatedAllocationOptionList;
        private List<object> updatedFundAllocationList;
        #endregion Private Members

        #region Properties
        public string AllocationOptionsSummaryTitle { get => allocationOptionsSummaryTitle; set { allocationOptionsSummaryTitle = value; OnPropertyChanged(nameof(AllocationOptionsSummaryTitle)); } }
        public string ErrorText { get => errorText; set { errorText = value; OnPropertyChanged(nameof(ErrorText)); } }
        public string FaveEnhancerImage { get => faveEnhancerImage; set { faveEnhancerImage = value; OnPropertyChanged(nameof(FaveEnhancerImage)); } }
        public string FaveEnhancerMaxImage { get => faveEnhancerMaxImage; set { faveEnhancerMaxImage = value; OnPropertyChanged(nameof(FaveEnhancerMaxImage)); } }
        public string FaveEnhancerPlusImage { get => faveEnhancerPlusImage; set { faveEnhancerPlusImage = value; OnPropertyChanged(nameof(FaveEnhancerPlusImage)); } }
        public string FaveRider { get => faveRider; set { faveRider = value; OnPropertyChanged(nameof(FaveRider)); } }
        public ObservableCollection<FundAllocationItem> FundAllocationList { get => fundAllocationList; set { fundAllocationList = value; OnPropertyChanged(nameof(FundAllocationList)); } }
        public bool IsAllocationOptionsSummaryVisible { get => isAllocationOptionsSummaryVisible; set { isAllocationOptionsSummaryVisible = value; OnPropertyChanged(nameof(IsAllocationOptionsSummaryVisible)); } }
        public bool IsAnnuity { get => isAnnuity; set { isAnnuity = value; OnPropertyChanged(nameof(IsAnnuity)); } }
        public bool IsChangeAllocationsStep1Visible { get => isChangeAllocationsStep1Visible; set { isChangeAllocationsStep1Visible = value; OnPropertyChanged(nameof(IsChangeAllocationsStep1Visible)); } }
        public bool IsChangeAllocationsStep2Visible { get => isChangeAllocationsStep2Visible; set { isChangeAllocationsStep2Visible = value; OnPropertyChanged(nameof(IsChangeAllocationsStep2Visible)); } }
        public bool IsChangeAllocationsStep3Visible { get => isChangeAllocationsStep3Visible; set { isChangeAllocationsStep3Visible = value; OnPropertyChanged(nameof(IsChangeAllocationsStep3Visible)); } }
        public bool IsChangeAllocationsSuccessPopupVisible { get => isChangeAllocationsSuccessPopupVisible; set { isChangeAllocationsSuccessPopupVisible = value; OnPropertyChanged(nameof(IsChangeAllocationsSuccessPopupVisible)); } }
        public bool IsExistingOptionActivated { get => isExistingOptionActivated; set { isExistingOptionActivated = value; OnPropertyChanged(nameof(IsExistingOptionActivated)); } }
        public bool IsExistingOptionAvailable { get => isExistingOptionAvailable; set { isExistingOptionAvailable = value; OnPropertyChanged(nameof(IsExistingOptionAvailable)); } }
        public bool IsFaveRiderSelectionVisible { get => isFaveRiderSelectionVisible; set { isFaveRiderSelectionVisible = value; OnPropertyChanged(nameof(IsFaveRiderSelectionVisible)); } }
        public bool IsFaveRiderSummaryVisible { get => isFaveRiderSummaryVisible; set { isFaveRiderSummaryVisible = value; OnPropertyChanged(nameof(IsFaveRiderSummaryVisible)); } }
        public bool IsFundAllocationSummaryVisible { get => isFundAllocationSummaryVisible; set { isFundAllocationSummaryVisible = value; OnPropertyChanged(nameof(IsFundAllocationSummaryVisible)); } }
        public bool IsFutureOptionActivated { get => isFutureOptionActivated; set { isFutureOptionActivated = value; OnPropertyChanged(nameof(IsFutureOptionActivated)); } }
        public bool IsFutureOptionAvailable { get => isFutureOptionAvailable; set { isFutureOptionAvailable = value; OnPropertyChanged(nameof(IsFutureOptionAvailable)); } }
        public bool IsLifeAllocationOptionsVisible { get => isLifeAllocationOptionsVisible; set { isLifeAllocationOptionsVisible = value; OnPropertyChanged(nameof(IsLifeAllocationOptionsVisible)); } }
        public bool IsNewAllocationActivated { get => isNewAllocationActivated; set { isNewAllocationActivated = value; OnPropertyChanged(nameof(IsNewAllocationActivated)); } }
        public bool IsRenewAllocationActivated { get => isRenewAllocationActivated; set { isRenewAllocationActivated = value; OnPropertyChanged(nameof(IsRenewAllocationActivated)); } }
        public bool IsSummarySeparator1Visible { get => isSummarySeparator1Visible; set { isSummarySeparator1Visible = value; OnPropertyChanged(nameof(IsSummarySeparator1Visible)); } }
        public bool IsSummarySeparator2Visible { get => isSummarySeparator2Visible; set { isSummarySeparator2Visible = value; OnPropertyChanged(nameof(IsSummarySeparator2Visible)); } }
        public bool IsTotalAllocationAlertVisible { get => isTotalAllocationAlertVisible; set { isTotalAllocationAlertVisible = value; OnPropertyChanged(nameof(IsTotalAllocationAlertVisible)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public string Step1Image { get => step1Image; set { step1Image = value; OnPropertyChanged(nameof(Step1Image)); } }
        public string Step2Image { get => step2Image; set { step2Image = value; OnPropertyChanged(nameof(Step2Image)); } }
        public int TotalAllocation { get => totalAllocation; set { totalAllocation = value; OnPropertyChanged(nameof(TotalAllocation)); } }
        /// <summary>
        /// A hex colour string, as AllocationTotalLayout.TotalColor takes.
        /// </summary>
        public string TotalAllocationColor { get => totalAllocationColor; set { totalAllocationColor = value; OnPropertyChanged(nameof(TotalAllocationColor)); } }
        /// <summary>
        /// Rows for the review, each a KeyValuePair of label and display text, boxed to object.
        /// </summary>
        public List<object> UpdatedAllocationOptionList { get => updatedAllocationOptionList; set { updatedAllocationOptionList = value; OnPropertyChanged(nameof(UpdatedAllocationOptionList)); } }
        public List<object> UpdatedFundAllocationList { get => updatedFundAllocationList; set { updatedFundAllocationList = value; OnPropertyChanged(nameof(UpdatedFundAllocationList)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Loads the policy's strategies and options: the one passed, else the policy flagged as
        /// current on the policy details page. async void: everything is caught and logged here.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                // The base call runs first, and the header and loading flag are set before any
                // await, so the page shows its header and spinner while data loads.
                base.Init(args);
                PageHeader = "Change Allocations";
                PageHeaderLeftButton = "navigate_back_icon.png";
                IsLoading = true;

                // A Policy passed as the first argument wins. Any other first argument, or none,
                // falls back to the customer's policy marked current.
                currentPolicy = args?.FirstOrDefault() as Policy
                                ?? BusinessFacade.Instance.CurrentCustomer?.PolicyList?.FirstOrDefault(item => item.IsCurrentPolicy);
                if (currentPolicy == null)
                {
                    DisplayError = true;
                    return;
                }

                PolicyNumber = currentPolicy.PolicyNumber;
                // A null SystemCode gives null, which never equals the code, so such a policy is
                // treated as life.
                IsAnnuity = currentPolicy.SystemCode?.Trim().ToUpper() == ANNUITY_SYSTEM_CODE;

                // The policy's details are loaded in the background after sign-in; the annuity
                // strategies and the FAVE rider are read from them.
                if (BusinessFacade.Instance.PolicyTasks != null && BusinessFacade.Instance.PolicyTasks.TryGetValue(PolicyNumber, out var policyTask) && policyTask != null)
                {
                    // Waiting here means PolicyDetails, including the rider list read by the life
                    // loader, is filled before it is used. An absent or null task is skipped.
                    await policyTask;
                }

                // Either loader returns false when it has no strategies to show, and the page then
                // shows its error instead of step 1.
                var isLoaded = IsAnnuity ? await LoadAnnuityAllocations() : await LoadLifeAllocations();
                if (!isLoaded)
                {
                    DisplayError = true;
                    return;
                }

                // Sets the starting total and colour from the loaded values before the user edits
                // anything.
                SetTotalAllocation();
                // With the FAVE step there are three steps (split, election, review), otherwise
                // two. Step 2's image is only shown in the three-step flow.
                Step1Image = IsFaveRiderSelectionVisible ? "step1of3.png" : "step1of2.png";
                Step2Image = "step2of3.png";
                ShowStep(1);
            }
            catch (Exception ex)
            {
                // Any exception from loading is only logged. The finally still clears the loading
                // flag, and the steps stay as they were.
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
            // Marks this page as current for the navigator before the screen is logged to
            // analytics.
            Navigator.CurrentPage = PageName.ChangeAllocationsView;
            AnalyticsService.LogScreenToGoogleAnalytics("Change Allocations");
        }

        /// <summary>
        /// Cancel on the warning about strategies no longer available leaves the change.
        /// </summary>
        protected override async void ExecuteWarningPopupCancelCommand()
        {
            // Cancel on the suppressed-strategy warning leaves the page. The IsBusy check stops a
            // second back navigation while one is running.
            base.ExecuteWarningPopupCancelCommand();
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        }
        #endregion Overridable Methods

        #region Allocation Methods
        /// <summary>
        /// Properties whose change clears the error text of the allocation steps.
        /// </summary>
        public static readonly string[] requiredProperties = { nameof(FundAllocationList), nameof(IsNewAllocationActivated), nameof(IsRenewAllocationActivated), nameof(IsExistingOptionActivated), nameof(IsFutureOptionActivated), nameof(FaveRider) };

        /// <summary>
        /// Adds up the strategies' percentages. A total other than 100 shows in red; the alert under
        /// it is shown by Continue and hidden once the total is 100 again.
        /// </summary>
        public void SetTotalAllocation()
        {
            // A null list gives 0. Example: 40 + 35 + 25 = 100 gives TOTAL_COLOR; 40 + 35 + 20 =
            // 95 gives TOTAL_ERROR_COLOR, and the alert keeps whatever state it had.
            TotalAllocation = FundAllocationList?.Sum(item => item.StrategyValue) ?? 0;
            TotalAllocationColor = TotalAllocation == 100 ? TOTAL_COLOR : TOTAL_ERROR_COLOR;
            // This method only hides the alert. Only Step1ContinueCommand shows it, so editing
            // values does not raise the alert before Continue.
            if (TotalAllocation == 100)
            {
                IsTotalAllocationAlertVisible = false;
            }
        }

        /// <summary>
        /// Life: the strategies from the funds service, the systematic allocation options from its
        /// SARStatus ("Y": on new premium payments, "R": also on renewing index segments, else
        /// off) and the FAVE rider's election from the policy's riders.
        /// </summary>
        private async Task<bool> LoadLifeAllocations()
        {
            // The result is a dictionary. A missing "FundList" key, a value of another type, or an
            // empty list all count as a failed load.
            var fundInformation = await FundAllocationsHandler.GetFundInformationForLife(currentPolicy);
            if (!fundInformation.TryGetValue("FundList", out var fundList) || fundList is not List<FundAllocationItem> fundAllocations || !fundAllocations.Any())
            {
                return false;
            }

            FundAllocationList = new ObservableCollection<FundAllocationItem>(fundAllocations);

            // A missing key or non-string value gives null, which turns both switches off.
            // Example: " r" becomes "R", which turns both on; "Y" turns on only new premiums.
            var sarStatus = (fundInformation.TryGetValue("SARStatus", out var status) ? status as string : null)?.Trim().ToUpper();
            existingNewAllocationActivated = sarStatus == SAR_ON_NEW || sarStatus == SAR_ON_NEW_AND_RENEWING;
            existingRenewAllocationActivated = sarStatus == SAR_ON_NEW_AND_RENEWING;
            // The bound switches start equal to the loaded values, so
            // HasSystematicAllocationChanges is false until the user flips one.
            IsNewAllocationActivated = existingNewAllocationActivated;
            IsRenewAllocationActivated = existingRenewAllocationActivated;
            IsLifeAllocationOptionsVisible = true;

            // The FAVE rider names its election in its rider type, e.g. "FAVE Rider - Enhancer Plus".
            var faveRiderType = currentPolicy.PolicyDetails?.RiderList?.FirstOrDefault(item => item.RiderType?.Trim().ToUpper().StartsWith(FAVE_RIDER) == true)?.RiderType?.Trim();
            IsFaveRiderSelectionVisible = faveRiderType != null;
            // The first option the type ends with, ignoring case, is kept. Example: "FAVE Rider -
            // Enhancer Plus" fails "Enhancer Max" and matches "Enhancer Plus". A type matching
            // none leaves the step shown with nothing selected, and step 2 then asks for a choice.
            existingFaveRider = faveRiderType == null ? null : FaveRiderOptions.FirstOrDefault(option => faveRiderType.EndsWith(option, StringComparison.OrdinalIgnoreCase));
            // Sets FaveRider and the three radio images together, so the election screen opens
            // with the current election selected.
            SelectFaveRider(existingFaveRider);
            return true;
        }

        /// <summary>
        /// Annuity: the strategies from the policy's funds (suppressed ones last), and the change
        /// types that the allocation template of the product offers in the policy's state.
        /// </summary>
        private async Task<bool> LoadAnnuityAllocations()
        {
            var fundAllocations = FundAllocationsHandler.GetFundAllocationsForAnnuity(currentPolicy, true);
            // Fails the load when HasValidItem rejects the list, which makes Init show the error.
            if (!fundAllocations.HasValidItem())
            {
                return false;
            }

            FundAllocationList = new ObservableCollection<FundAllocationItem>(fundAllocations);

            // Without a template for the product, both change types are offered. With one only,
            // that one is the change made and its switch can't be turned off.
            var options = (await GetAllocationOptions())?.Select(item => item.Trim().ToUpper()).ToList();
            // Examples: only "FUTURE PREMIUMS" offers only future premiums, switched on. Only
            // "EXISTING VALUES" offers only existing values, switched on. Both offer both, with
            // only future premiums on. A matching template with an empty list offers neither, so
            // step 1 stops with NO_CHANGE_TYPE_ERROR.
            IsExistingOptionAvailable = options == null || options.Contains(EXISTING_VALUES_OPTION);
            IsFutureOptionAvailable = options == null || options.Contains(FUTURE_PREMIUMS_OPTION);
            IsFutureOptionActivated = IsFutureOptionAvailable;
            IsExistingOptionActivated = IsExistingOptionAvailable && !IsFutureOptionAvailable;

            // Names of suppressed strategies that still hold an allocation, joined with commas in
            // the warning text.
            var suppressedFunds = fundAllocations.Where(item => item.IsSuppressedFundWithExistingAllocation).Select(item => item.StrategyName).ToList();
            if (suppressedFunds.Any())
            {
                // Continue keeps the user on step 1 to move the percentage. Cancel goes back
                // through ExecuteWarningPopupCancelCommand.
                DisplayWarningPopup("Strategy No Longer Available",
                                    $"{string.Join(", ", suppressedFunds)} can no longer receive allocations, so its allocation is set to 0%.",
                                    "Please allocate that percentage to the other strategies.", "Continue", "Cancel");
            }

            return true;
        }

        /// <summary>
        /// The change types ("Future premiums", "Existing values") of the allocation template that
        /// matches the policy's company, product and plan, as the fund list is matched: NL policies
        /// issued in NY take the NY list. Null when no template matches.
        /// </summary>
        private async Task<List<string>> GetAllocationOptions()
        {
            var configuration = await ConfigurationHandler.GetCustomerAppMasterConfiguration(false);
            // Both this name and each template product go through TrimSpecialCharacters(true) and
            // upper-casing, so punctuation and case differences still match.
            var productName = currentPolicy.ProductName.TrimSpecialCharacters(true).ToUpper();
            var templates = configuration?.ChangeAllocationConfiguration?.AllocationTemplateList?
                                .Where(item => item.CompanyCode == currentPolicy.DerivedCompanyCode
                                               && item.Products != null && item.Products.Any(product => product.TrimSpecialCharacters(true).ToUpper() == productName))
                                .ToList();
            // A template that lists the policy's trimmed plan code wins. Failing that, one with no
            // plan codes acts as the default. Example: plan "A1" picks a template listing "A1"
            // over one whose PlanCodes is empty.
            var template = templates?.FirstOrDefault(item => item.PlanCodes != null && item.PlanCodes.Contains(currentPolicy.PlanCode?.Trim()))
                           ?? templates?.FirstOrDefault(item => item.PlanCodes == null || item.PlanCodes.Count == 0);
            if (template == null)
            {
                return null;
            }

            // Only company "NL" with trimmed issue state "NY" takes NYOptions; every other policy
            // takes OtherOptions.
            return currentPolicy.DerivedCompanyCode == "NL" && currentPolicy.PolicyIssueState?.Trim() == "NY" ? template.NYOptions : template.OtherOptions;
        }

        /// <summary>
        /// A strategy counts as changed when its edited StrategyValue differs from its
        /// CurrentValue.
        /// </summary>
        private bool HasAllocationChanges() => FundAllocationList.Any(item => item.StrategyValue != item.CurrentValue);

        private bool HasSystematicAllocationChanges() => IsNewAllocationActivated != existingNewAllocationActivated || IsRenewAllocationActivated != existingRenewAllocationActivated;

        /// <summary>
        /// Life: a new split, a systematic allocation option or the FAVE election changed.
        /// Annuity: a new split, or the existing amounts moved to the split.
        /// </summary>
        private bool HasChanges()
        {
            if (IsAnnuity)
            {
                // Switching on "existing values" counts as a change even when no percentage moved,
                // since it asks for the current amounts to be moved to the split.
                return HasAllocationChanges() || IsExistingOptionActivated;
            }

            // For life, selecting a different FAVE election alone is enough to submit.
            return HasAllocationChanges() || HasSystematicAllocationChanges() || FaveRider != existingFaveRider;
        }

        /// <summary>
        /// Gives both the new and the old status codes and renewal flags, plus a "Y"/"N" flag
        /// telling whether either switch differs from its loaded value.
        /// </summary>
        private SARChanges GetSARChanges()
        {
            return new SARChanges
            {
                SARChange = HasSystematicAllocationChanges() ? "Y" : "N",
                SARStatusChange = GetSARStatus(IsNewAllocationActivated, IsRenewAllocationActivated),
                RENFUNDIND = IsRenewAllocationActivated ? "Y" : "N",
                OldSARStatusChange = GetSARStatus(existingNewAllocationActivated, existingRenewAllocationActivated),
                OldRENFUNDIND = existingRenewAllocationActivated ? "Y" : "N"
            };
        }

        /// <summary>
        /// New off gives "N" whatever renewing is. New on gives "Y", or "R" when renewing is also
        /// on.
        /// </summary>
        private static string GetSARStatus(bool isNewActivated, bool isRenewActivated) => !isNewActivated ? SAR_OFF : isRenewActivated ? SAR_ON_NEW_AND_RENEWING : SAR_ON_NEW;

        private void SelectFaveRider(string faveRider)
        {
            FaveRider = faveRider;
            // Picks options by position in FaveRiderOptions ([2] Enhancer, [1] Plus, [0] Max), so
            // reordering that array changes which radio lights. A null election turns all three
            // off.
            FaveEnhancerImage = faveRider == FaveRiderOptions[2] ? "radio_on.png" : "radio_off.png";
            FaveEnhancerPlusImage = faveRider == FaveRiderOptions[1] ? "radio_on.png" : "radio_off.png";
            FaveEnhancerMaxImage = faveRider == FaveRiderOptions[0] ? "radio_on.png" : "radio_off.png";
        }

        private void ShowStep(int step)
        {
            // Only one step panel is visible at a time.
            IsChangeAllocationsStep1Visible = step == 1;
            IsChangeAllocationsStep2Visible = step == 2;
            IsChangeAllocationsStep3Visible = step == 3;
        }

        /// <summary>
        /// Fills the review: the new split, the FAVE election and the options, each part with a
        /// separator before the next one shown.
        /// </summary>
        private void ShowSummary()
        {
            // Each strategy becomes a review row such as name → "40%".
            UpdatedFundAllocationList = FundAllocationList.Select(item => (object)new KeyValuePair<string, string>(item.StrategyName, $"{item.StrategyValue}%")).ToList();
            // An annuity always shows the split. A life policy shows it only when some percentage
            // changed, matching the life post, which sends the split only then.
            IsFundAllocationSummaryVisible = IsAnnuity || HasAllocationChanges();
            IsFaveRiderSummaryVisible = IsFaveRiderSelectionVisible;

            var options = new List<object>();
            if (IsAnnuity)
            {
                AllocationOptionsSummaryTitle = "Allocation Change Type";
                // Only the change types the template offers are listed, each as "Yes" or "No".
                if (IsExistingOptionAvailable) options.Add(new KeyValuePair<string, string>("Existing Amounts", IsExistingOptionActivated ? "Yes" : "No"));
                if (IsFutureOptionAvailable) options.Add(new KeyValuePair<string, string>("Future Premiums", IsFutureOptionActivated ? "Yes" : "No"));
            }
            else
            {
                AllocationOptionsSummaryTitle = "Systematic Allocation Options";
                options.Add(new KeyValuePair<string, string>("Systematic Allocations on New Premium Payments", IsNewAllocationActivated ? "On" : "Off"));
                options.Add(new KeyValuePair<string, string>("Systematic Allocations on Renewing Index Segments", IsRenewAllocationActivated ? "On" : "Off"));
            }

            UpdatedAllocationOptionList = options;
            // Life always adds two rows, so only an annuity offering neither change type hides
            // this part.
            IsAllocationOptionsSummaryVisible = options.Any();
            // Example: split and options shown without FAVE gives separator 1 on and separator 2
            // off. All three parts shown gives both separators on.
            IsSummarySeparator1Visible = IsFundAllocationSummaryVisible && (IsFaveRiderSummaryVisible || IsAllocationOptionsSummaryVisible);
            IsSummarySeparator2Visible = IsFaveRiderSummaryVisible && IsAllocationOptionsSummaryVisible;
            ShowStep(3);
        }
        #endregion Allocation Methods

        #region Commands
        private ICommand closeSuccessPopupCommand;
        /// <summary>
        /// Each command is created on first access and then reused. The async lambda awaits the
        /// handler, so the handler's exceptions surface inside the command's async void delegate.
        /// </summary>
        public ICommand CloseSuccessPopupCommand => closeSuccessPopupCommand ??= new Command<object>(async (parameter) => await ExecuteCloseSuccessPopupCommand(parameter));

        private ICommand faveRiderSelectCommand;
        public ICommand FaveRiderSelectCommand => faveRiderSelectCommand ??= new Command<object>(async (parameter) => await ExecuteFaveRiderSelectCommand(parameter));

        private ICommand selfServiceCancelCommand;
        public ICommand SelfServiceCancelCommand => selfServiceCancelCommand ??= new Command(async () => await NavigateBackWhenIdle());

        private ICommand step1ContinueCommand;
        public ICommand Step1ContinueCommand => step1ContinueCommand ??= new Command<object>(async (parameter) => await ExecuteStep1ContinueCommand(parameter));

        private ICommand step2ContinueCommand;
        public ICommand Step2ContinueCommand => step2ContinueCommand ??= new Command<object>(async (parameter) => await ExecuteStep2ContinueCommand(parameter));

        private ICommand submitCommand;
        public ICommand SubmitCommand => submitCommand ??= new Command<object>(async (parameter) => await ExecuteSubmitCommand(parameter));

        /// <summary>
        /// The request is sent: back to the policy.
        /// </summary>
        private async Task ExecuteCloseSuccessPopupCommand(object parameter)
        {
            // Hiding the popup before navigating stops it from showing again if the page is
            // revisited.
            if (Navigator.IsBusy) return;
            IsChangeAllocationsSuccessPopupVisible = false;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        }

        /// <summary>
        /// Parameter: "Enhancer", "Enhancer Plus" or "Enhancer Max".
        /// </summary>
        private Task ExecuteFaveRiderSelectCommand(object parameter)
        {
            // Any parameter that is not exactly one of the three option strings (case-sensitive)
            // is ignored, and the selection stays.
            if (parameter is string faveRider && FaveRiderOptions.Contains(faveRider))
            {
                SelectFaveRider(faveRider);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The strategies must add up to 100 and an annuity needs a change type; then the FAVE
        /// election when the policy has the rider, else the review.
        /// </summary>
        private Task ExecuteStep1ContinueCommand(object parameter)
        {
            // Returns without effect while navigation is busy, such as during a submit, or before
            // Init has loaded a list.
            if (Navigator.IsBusy || FundAllocationList == null) return Task.CompletedTask;

            SetTotalAllocation();
            // Totals are rechecked here rather than trusted from the last edit, and this is the
            // only place the alert is shown.
            if (TotalAllocation != 100)
            {
                IsTotalAllocationAlertVisible = true;
                return Task.CompletedTask;
            }

            // Only annuity has change types. For life this check is skipped.
            if (IsAnnuity && !IsExistingOptionActivated && !IsFutureOptionActivated)
            {
                ErrorText = NO_CHANGE_TYPE_ERROR;
                return Task.CompletedTask;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Continue", "Change Allocations", "Change Allocations - Step 1");
            // The FAVE path defers the no-changes check to step 2, because a changed election
            // alone may be the only change.
            if (IsFaveRiderSelectionVisible)
            {
                ShowStep(2);
                return Task.CompletedTask;
            }

            if (!HasChanges())
            {
                ErrorText = NO_CHANGES_ERROR;
                return Task.CompletedTask;
            }

            ShowSummary();
            return Task.CompletedTask;
        }

        private Task ExecuteStep2ContinueCommand(object parameter)
        {
            if (Navigator.IsBusy) return Task.CompletedTask;

            // An election is required at step 2, even if the user wants to keep a policy whose
            // rider type matched none of the options.
            if (string.IsNullOrWhiteSpace(FaveRider))
            {
                ErrorText = NO_FAVE_OPTION_ERROR;
                return Task.CompletedTask;
            }

            // Runs after the election check, so an unchanged policy with a valid election gets
            // NO_CHANGES_ERROR.
            if (!HasChanges())
            {
                ErrorText = NO_CHANGES_ERROR;
                return Task.CompletedTask;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Continue", "Change Allocations", "Change Allocations - Step 2");
            ShowSummary();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Posts the change: for life the new split (only when it changed), the systematic
        /// allocation options and the FAVE election; for annuity the split with the change types.
        /// </summary>
        private async Task ExecuteSubmitCommand(object parameter)
        {
            if (Navigator.IsBusy || currentPolicy == null) return;

            // Setting IsBusy blocks the Continue and close commands and any repeat submit while
            // the post runs. The finally clears it and the spinner on every path.
            Navigator.IsBusy = IsLoading = true;
            try
            {
                // The post gets a List snapshot of the bound collection.
                var fundAllocations = FundAllocationList.ToList();
                // Life sends an empty split when no percentage changed, so only the options and
                // election go with the request. Annuity always sends the split and both
                // change-type flags.
                var response = IsAnnuity
                    ? await FundAllocationsHandler.PostFundAllocationsForAnnuity(currentPolicy, fundAllocations, IsExistingOptionActivated, IsFutureOptionActivated)
                    : await FundAllocationsHandler.PostFundAllocationsForLife(currentPolicy, HasAllocationChanges() ? fundAllocations : new List<FundAllocationItem>(),
                                                                              GetSARChanges(), existingFaveRider, FaveRider);
                if (response == null || !response.IsSuccess)
                {
                    // A session timeout shows the authentication error. Any other failure,
                    // including a null response, shows the general error with whatever message
                    // came back.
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

                AnalyticsService.LogEventsToGoogleAnalytics("Submit", "Change Allocations", "Change Allocations - Submit");
                // Closing this popup runs ExecuteCloseSuccessPopupCommand, which navigates back to
                // the policy.
                IsChangeAllocationsSuccessPopupVisible = true;
            }
            catch (Exception ex)
            {
                // An exception here is only logged. No success or error popup is shown, and the
                // finally still resets the busy flags.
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
