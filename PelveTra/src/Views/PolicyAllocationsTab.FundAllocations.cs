using CommunityToolkit.Maui.Alerts;
using PelveTra.Enums;
using PelveTra.Model;
using PelveTra.Model.DTO.BankAccountManagementDTO;
using PelveTra.Model.DTO.ClientAccountDTO;
using PelveTra.Model.DTO.ClientModificationDTO;
using PelveTra.Model.DTO.FundAllocationsDTO.Request;
using PelveTra.Model.DTO.FundAllocationsDTO.Response;
using PelveTra.Utility;
using PelveTra.ViewModel.Interface.PolicyModel;
using PelveTra.Views.PolicyDetails.Allocations.FundAllocations;
using PelveTra.Views.PolicyDetails.Allocations.Popups;
using PelveTra.Views.PolicyDetails.Transaction.LMR.Actions.Mature;
using static PelveTra.Utility.EnumHelper;
using static PelveTra.Utility.SessionHelper;

namespace PelveTra.Views;

/// <summary>
/// Represents the Policy Allocations tab that displays available funds for allocation.
/// This view shows the default allocation, all available funds, and provides allocation input controls.
/// </summary>
public partial class PolicyAllocationsTab : ContentView
{
    #region -- Members --

    /// <summary>
    /// The policy ID passed from the parent page (PolicyDetails.xaml.cs).
    /// </summary>
    private readonly long _policyID;

    /// <summary>
    /// Indicates whether allocation percentage mode is enabled.
    /// </summary>
    private bool _allocationPercentageMode = false;

    /// <summary>
    /// Indicates whether the View loading.
    /// </summary>
    private bool _isLoadingView = false;


    #endregion

    /// <summary>
    /// The policy type of chosen policy <see cref="PolicyListData.planPricingOption"/>.
    /// </summary>
    private PolicyType PolicyType;

    /// <summary>
    /// Policy Fund Allocation data ViewModel <see cref="IPolicyFundAllocationViewModel"/>.
    /// </summary>
    private readonly IPolicyFundAllocationViewModel _policyFundAllocationViewModel;

    #region -- Constructor --
    /// <summary>
    /// Initializes a new instance of <see cref="PolicyAllocationsTab"/>.
    /// </summary>
    /// <param name="policyID">The policy ID from the parent page.</param>
    /// <param name="policyFundAllocationViewModel">The fund allocation view model.</param>
    public PolicyAllocationsTab(long policyID, IPolicyFundAllocationViewModel policyFundAllocationViewModel)
    {
        InitializeComponent();
        _policyID = policyID;
        _policyFundAllocationViewModel = policyFundAllocationViewModel;

        InitializeView();
    }

    #endregion

    #region -- Properties --

    /// <summary>
    /// Used to store available fund list <see cref="FundAvailabilityBalance"/>.
    /// Captured during load — read by the recalculate path so the backend
    /// treats amounts as signed facts, not intents.
    /// </summary>
    private List<FundAvailabilityBalance> _availableFunds = new();

    #endregion

    #region -- Private Methods --

    /// <summary>
    /// Called when the tab is initialized.
    /// </summary>
    private async void InitializeView()
    {
        try
        {
            _isLoadingView = true;

            // Enum.Parse is case-sensitive and throws when planPricingOption is null or names no
            // PolicyType member. The catch then only resets _isLoadingView, so the fund list is
            // never loaded and both cards keep their XAML defaults.
            PolicyType = (PolicyType)Enum.Parse(typeof(PolicyType), PolicyData.planPricingOption);

            await LoadDynamicFundList();

            if (PolicyType == PolicyType.Variable)
            {
                AllocationPercentageOptionCard.IsVisible = true;
                PendingAllocationLabel.Text = "Pending Allocation (%)";
            }
            else
            {
                AllocationPercentageOptionCard.IsVisible = false;
                PendingAllocationLabel.Text = "Pending Allocation (Amount)";
            }

            _isLoadingView = false;
        }
        catch (Exception)
        {
            _isLoadingView = false;
        }
    }

    public async Task LoadDynamicFundList()
    {
        try
        {
            // Clear existing content.
            AllocationListStackLayout.Children.Clear();
            AllocationListStackLayout.IsVisible = false;

            AllocationListDetailsStackLayout.IsVisible = false;

            LoadingIndicator.IsVisible = true;
            LoadingIndicator.IsRunning = true;

            LoadPolicyFundAllocationRequest loadPolicyFundAllocationRequest = new()
            { policyID = _policyID };

            var responseFundAllocation = await _policyFundAllocationViewModel
                .GetPolicyFundAllocationAsync(loadPolicyFundAllocationRequest);


            // On a null response, AllocationListStackLayout stays cleared and hidden. The finally
            // block still hides both loading indicators.
            if (responseFundAllocation == null)
            {
                return;
            }

            // Backend sends full state in allocatedFunds — we pass it straight
            // through to the dialog.
            var allAllocatedFunds = responseFundAllocation.allocatedFunds ?? new();


            var availableFunds = responseFundAllocation.availableFunds ?? new();
            var overridenFunds = responseFundAllocation.overridenFunds ?? new();

            // Captured for later round-trip in HandleRecalculateAllocations.
            _availableFunds = availableFunds;


            List<PlanFundOptionData> planFundOptions = new();

            planFundOptions.AddRange(allAllocatedFunds);
            planFundOptions = planFundOptions.Distinct().ToList();

            // Some funds may be overriden, get it then use it instead.
            foreach (var overridenFund in overridenFunds)
            {
                // Overrides are matched by fundName to the first fund with that name only.
                // Overrides with no matching allocated fund are dropped. PlanFundOptionData must
                // be a class for this indexer assignment to compile, so the rates are written onto
                // the same instances held in allAllocatedFunds. Those instances later reach the
                // fund lists and the dialog.
                int index = planFundOptions.FindIndex(f => f.fundName == overridenFund.fundName);

                if (index >= 0)
                {
                    planFundOptions[index].interestRate = overridenFund.interestRate;
                    planFundOptions[index].chargesRate = overridenFund.chargesRate;
                }
            }

            // Backend signal — drives AllocationInfoDialog open in the right mode.
            bool isInReadOnlyMode = responseFundAllocation.isInReadOnlyMode;
            bool isInUpdateMode = responseFundAllocation.isInUpdateMode;
            bool isInRecalculateMode = responseFundAllocation.isInRecalculateMode;






            // Call custom view.
            PolicyAllocationInformationSummaryCustomView
                policyAllocationInformationSummaryCustomView
                = new();

            policyAllocationInformationSummaryCustomView
                .SetPlanFundOptions(planFundOptions, PolicyType);

            decimal totalAmountAllocated = 0;

            // This is different per policy type.
            if (PolicyType == PolicyType.Variable)
            {
                // Variable policies total percentages and all others total amounts, so the same
                // summary field holds different units. For example, 60 + 40 gives 100 (%), while
                // 1500 + 2500 gives 4000 (currency).
                totalAmountAllocated = allAllocatedFunds.Select(f => f.allocationPercentage).Sum();
            }
            else
            {
                totalAmountAllocated = allAllocatedFunds.Sum(f => f.allocatedAmount);
            }

            policyAllocationInformationSummaryCustomView
                .SetTotalAmountAllocated(totalAmountAllocated,
                PolicyType);


            policyAllocationInformationSummaryCustomView.SeeDetailsTapped
                += OnSeeDetailsTapped;

            // Load data template for showing Pages.
            // For the available funds state.
            DataTemplate loadDataTemplate = new(() =>
            {
                FundAllocationInfoTemplate detailsTemplate = new();

                detailsTemplate.SeeDisclosureTapped
                    += OnSeeDisclosureLinkTapped;

                detailsTemplate.TooltipTapped
                    += OnTooltipTapped;

                return detailsTemplate;
            });




            // Add Policy Allocation Summary View.
            AllocationListStackLayout.Children.Add(policyAllocationInformationSummaryCustomView);

            if (PolicyType == PolicyType.Variable)
            {
                FundCardList fundCardListVariable = new();

                // Fill in fund list.
                fundCardListVariable.SetAllAvailableFunds(
                    availableFunds,
                    loadDataTemplate,
                    PolicyType.Variable,
                    HandleEnableCreateAllocationButton,
                    responseFundAllocation.allocationMode,
                    allAllocatedFunds);

                AllocationListStackLayout.Children.Add(fundCardListVariable);
            }
            else
            {
                LinkedFundCardList fundCardList = new();

                // Fill in fund list.
                fundCardList.SetAllAvailableFunds(
                    availableFunds,
                    loadDataTemplate,
                    PolicyType.Guaranteed,
                    HandleEnableCreateAllocationButton,
                    responseFundAllocation.allocationMode,
                    allAllocatedFunds);

                AllocationListStackLayout.Children.Add(fundCardList);
            }

            // Policies with no visible allocations on file get a hint
            // on the available-funds card pointing to the reassign flow.
            if (responseFundAllocation.isPolicyUnallocated == true)
                PolicyAllocationInformationSummaryCustomView.ShowUnallocatedHint();

            AllocationListStackLayout.IsVisible = true;

            LoadingIndicator.IsVisible = false;
            LoadingIndicator.IsRunning = false;

            PolicyAllocationInformationSummaryCustomView.SetPolicyID(_policyID);
            PolicyAllocationInformationSummaryCustomView.SetPolicyType(PolicyType);

            PolicyAllocationInformationSummaryCustomView.LoadData();

            AllocationListDetailsStackLayout.IsVisible = true;

            //
            // Dev comment:
            // Open up the Allocation info dialog immediately on mode.
            //
            if (isInReadOnlyMode == true || isInUpdateMode == true
                || isInRecalculateMode == true)
            {
                // Recalculate mode reads allocationModifiedFundList from the named page view,
                // not from the local summary instance built above.
                if (isInRecalculateMode == true)
                {
                    // Backend's allocatedFunds is empty in recalc mode (deallocation).
                    // Fall back to the modified funds captured by the fund list, where
                    // each card already filtered itself to its own Modified fund.
                    view_SeeAllocationInformationTapped(
                        sender: this,
                        pPlanFundOptionList: PolicyAllocationInformationSummaryCustomView.allocationModifiedFundList);

                    // The backend flags this mode — no local guard left.
                    EnableSimulateButton(true);
                }
                else
                {
                    view_SeeAllocationInformationTapped(
                        sender: this,
                        pPlanFundOptionList: allAllocatedFunds
                        );
                }
            }
        }
        catch (Exception ex)
        {

        }
        finally
        {
            // This runs on every exit, including the early null return and a swallowed exception,
            // so no spinner is left running.
            NabInternetLoadingIndicator.IsVisible = false;
            NabInternetLoadingIndicator.IsRunning = false;

            LoadingIndicator.IsVisible = false;
            LoadingIndicator.IsRunning = false;
        }
    }

    /// <summary>
    /// Handles the See Details link tap event from PolicyAllocationInformationSummaryCustomView.
    /// Shows the allocation info view dialog.
    /// </summary>
    private void OnSeeDetailsTapped(object? sender, EventArgs e)
    {
        // Only update if Simulate was tapped and we have allocation data
        bool validationResult
            = PolicyAllocationInformationSummaryCustomView.ValidateManualAllocation();

        // A failed manual-allocation validation returns without any message here, and no dialog is
        // opened.
        if (validationResult == false)
        {
            return;
        }

        // Always pull the live view-model.
        IList<PlanFundOptionData>? planFundOptionVariableList
            = PolicyAllocationInformationSummaryCustomView.allocationModifiedFundList;

        // Show the dialog even if empty — when nothing has been allocated yet,
        // the dropdown is the only place to start typing the initial amount/percentage.
        view_SeeAllocationInformationTapped(this, planFundOptionVariableList);
    }

    /// <summary>
    /// Handles request for allocation information view dialog.
    /// </summary>
    /// <param name="sender">The sender of the request.</param>
    /// <param name="pPlanFundOptionList">The plan fund options to show.</param>
    public void view_SeeAllocationInformationTapped(object? sender,
            IList<PlanFundOptionData>? pPlanFundOptionList)
    {
        // A new dialog is built on each call, so handlers attach only to that instance and never
        // stack on an earlier one.
        AllocationInfoDialog dialog = new();

        dialog.AddRequested += HandleFundAllocationAddRequested;

        dialog.RecalculateRequested += HandleRecalculateAllocations;

        // A null list is replaced with an empty one, so the dialog still opens and gives the user
        // a place to enter the first allocation.
        PolicyAllocationInformationSummaryCustomView
            .SetPlanFundOptions(pPlanFundOptionList ?? new List<PlanFundOptionData>(), PolicyType);

        dialog.LoadDialog(PolicyType);

        dialog.ResetDialog();

        dialog.Show();
    }

    /// <summary>
    /// Occurs when recalculate button inside of dialog is tapped.
    /// </summary>
    /// <param name="sender">The sender of the recalculate behaviour.</param>
    /// <param name="planFundOptionList">The plan fund options to recalculate.</param>
    public void HandleRecalculateAllocations(object? sender, IList<PlanFundOptionData> planFundOptionList)
    {
        ExecuteRecalculate(sender, planFundOptionList);
    }

    /// <summary>
    /// Occurs when add allocation button inside of dialog is tapped.
    /// </summary>
    /// <param name="sender">The sender of the add behaviour.</param>
    /// <param name="e">Data on event.</param>
    public void HandleFundAllocationAddRequested(object? sender, EventArgs e)
    {
        // Adding a fund from the dialog only shows an error alert and changes no state.
        AppAlertHelper.ShowLocalizedAlert("Not Implemented",
            "Functionality is not yet added / under development.",
            "OK",
            AlertType.Error);
    }


    #region -- Internal Management --

    /// <summary>
    /// Enable the allocation button.
    /// </summary>
    private void EnableCreateAllocationButton(bool pEnabled)
    {
        AllocationCreateButton.IsEnabled = pEnabled;
        // Create is hidden whenever it is disabled, not just greyed out.
        AllocationCreateButton.IsVisible = pEnabled;
    }

    /// <summary>
    /// Enable the simulate button.
    /// </summary>
    private void EnableSimulateButton(bool pEnabled)
    {
        // Dev comment:
        // Blow away the background and put it on the label.
        SimulateViewLabel.IsEnabled = pEnabled;
        // The label stays visible even when disabled. Only IsEnabled and the colours show its
        // state.
        SimulateViewLabel.IsVisible = true;

        if (pEnabled == true)
        {
            // The resource indexer throws if the colour key is missing from the application
            // resources.
            SimulateViewLabel.BackgroundColor
                = (Color)Microsoft.Maui.Controls.Application.Current!.Resources[UtilityColors.HighlightBlue];

            SimulateViewLabel.TextColor = Colors.White;
        }
        else
        {
            SimulateViewLabel.BackgroundColor
                = (Color)Microsoft.Maui.Controls.Application.Current!.Resources[UtilityColors.SoftGray];

            SimulateViewLabel.TextColor = Colors.Gray;
        }
    }

    /// <summary>
    /// Handle the 'enable all button' button check change. Whether all the field are filled up then enable the allocation button.
    /// Controlled based on AllocationPercentageOptionCard visible / LinkedFundCardList visible
    /// </summary>
    /// <param name="pEnable">Whether to enable the button.</param>
    private void HandleEnableCreateAllocationButton(bool pEnable)
    {
        // Callbacks from the fund lists are ignored while _isLoadingView is set. This keeps button
        // state from being driven by the initial fill.
        if (_isLoadingView == true) return;

        // Dev comment:
        // Whether the simulate button holds it's latest input.
        if (PolicyAllocationInformationSummaryCustomView.IsSimulationRequired())
        {
            EnableCreateAllocationButton(false);
            EnableSimulateButton(true);

            return;
        }

        // Dev comment:
        // If in select funds mode, ensure that all data is correct and already processed.
        if (PolicyAllocationInformationSummaryCustomView.IsInSelectFundMode())
        {
            // Control can be forced.
            var plan_fund_options = PolicyAllocationInformationSummaryCustomView.GetCurrentAllocatedFunds();

            // All() is true on an empty list, so having no current funds also takes the forced
            // branch. Simulate is on and create is off whenever nothing carries a non-zero
            // percentage or amount.
            if (plan_fund_options.All(pf => (pf.allocationPercentage == 0) && (pf.allocatedAmount == 0)))
            {
                // Force.
                EnableSimulateButton(true);
                EnableCreateAllocationButton(false);
            }
            else
            {
                // Control.
                EnableSimulateButton(pEnable);
                EnableCreateAllocationButton(pEnable);
            }
        }
        else
        {
            // Control.
            EnableSimulateButton(pEnable);
            EnableCreateAllocationButton(pEnable);
        }
    }

    /// <summary>
    /// Occurs when each allocation amount/input has signalled a validation.
    /// </summary>
    /// <remarks>Validate all of allocations and, if true, then start showing simulate view button.</remarks>
    public void HandleAllAllocationFundEntryValidated()
    {
        EnableSimulateButton(true);
    }

    /// <summary>
    /// Executes the logic required to recalculate fund allocations.
    /// </summary>
    /// <remarks>
    /// This method retrieves the list of currently allocated funds and prepares them for recalculation.
    /// The caller is responsible for handling exceptions. This method does not return a value.
    /// </remarks>
    private void ExecuteRecalculate(object? sender, IList<PlanFundOptionData> planFundOptionList)
    {
        var mode = PolicyAllocationInformationSummaryCustomView.GetAllocationMode();

        // Deallocation always takes the percentage path, whatever the policy type. A Guaranteed
        // policy being deallocated is therefore sent with policyAllocationType Variable.
        if (mode == FundAllocationMode.Deallocate)
        {
            HandleFundAllocationRecalculatePercentageRequested(sender, planFundOptionList);

            return;
        }

        if (PolicyType == PolicyType.Variable)
        {
            HandleFundAllocationRecalculatePercentageRequested(sender, planFundOptionList);
        }
        else
        {
            HandleFundAllocationRecalculateAmountRequested(sender, planFundOptionList);
        }
    }


    #endregion

    /// <summary>
    /// This is async void, so ExecuteRecalculate returns before the recalculation finishes. Every
    /// exception must stay inside this method, which is why the body is wrapped in try/catch.
    /// </summary>
    private async void HandleFundAllocationRecalculateAmountRequested(object? sender, IList<PlanFundOptionData> planFundOptionList)
    {
        var keepDialogOpen = false;

        try
        {
            var mode = PolicyAllocationInformationSummaryCustomView.GetAllocationMode();

            if (mode == FundAllocationMode.Allocate)
            {
                #region -- Allocate Check --

                // Step 1: Validate the case for allocation, before being sent over.
                var hasAllocationError = false;
                var incompleteFundsCount = 0;

                foreach (var planFundOption in planFundOptionList)
                {
                    // Dev comment:
                    // Less than minimum.

                    var minAmountAllocation = genericConfig
                        .MinimumFundsAllocationSet
                        .FirstOrDefault(f => f.CurrencyCode == PlanOptionData.productCurrency)?.Amount ?? 0;

                    // A fund is flagged when its amount is below the configured minimum for the
                    // product currency and it has a percentage or a positive amount.
                    // With a minimum of 500, amount 0 and 20% is flagged, and so is amount 300.
                    // When no minimum exists for the currency, the minimum is 0 and
                    // nothing is flagged.
                    if ((planFundOption.allocatedAmount < minAmountAllocation)
                        && ((planFundOption.allocationPercentage > 0)
                        || (planFundOption.allocatedAmount > 0)))
                    {
                        // Flag as an ERROR!
                        hasAllocationError = true;

                        // The flagged fund has a non-zero percentage or amount and is never counted
                        // as incomplete, so after a break the count stays below the list size and
                        // Step 2 is reached.
                        break;
                    }

                    // Dev comment:
                    // Amounts not allocated.
                    if ((planFundOption.allocatedAmount == 0)
                        && (planFundOption.allocationPercentage == 0))
                        incompleteFundsCount++;
                }

                // Dev comment:
                // Should all funds be unallocated, then display error.
                if (incompleteFundsCount == planFundOptionList.Count)
                {
                    EnableSimulateButton(false);

                    AppAlertHelper.ShowLocalizedAlert("Fund allocations require attention",
                        "You still have to fillup all the funds with valid information " + Environment.NewLine +
                        "and make sure the percentages are correct, before you proceed.", "OK", AlertType.Information);

                    return;
                }
                else
                {
                    // Create is enabled here before Step 2 runs. Step 2 turns it off again when a
                    // minimum error was found.
                    EnableCreateAllocationButton(true);
                }

                // Step 2: Validate allocation - if amount is less than the minimum allocation amount (custom configurable value).
                if (hasAllocationError == true)
                {
                    EnableCreateAllocationButton(false);
                    EnableSimulateButton(true);

                    AppAlertHelper.ShowLocalizedAlert("Fund allocations",
                        $"One of the funds you selected is less than the minimum fund allocation amount ({$"{PlanOptionData.productCurrency}{genericConfig.MinimumFundsAllocationSet.First().Amount:C2}"}).",
                        "OK",
                        AlertType.Information);

                    keepDialogOpen = true;

                    return;
                }
                #endregion
            }

            // Step 3: Good to build up the cases that needs recalculation.
            var request = PolicyAllocationInformationSummaryCustomView
                    .BuildSnapshotRequest(_policyID, PolicyType, willSwitchStrategy: false);

            // If the view is null or returns no strategy data, this throws. The exception is
            // swallowed below, and the finally block still hides the dialog.
            var variableFundData = PolicyDetailView!.GetVariableFundStrategyData()!;

            // Dev comment:
            // Which type to call guarantee version.

            request.policyAllocationType = PolicyAllocationType.Guaranteed;

            LoadPolicyFundAllocationRequest loadPolicyFundAllocationRequest = new()
            {
                policyID = _policyID,
                planHeader = request.planHeaderData,
                allocatedFunds = request.allocatedFunds,

                // Dev comment:
                // Additional details concerning non MRO version.
                variableFundStrategy = variableFundData.strategyName,
                selectedVariableFundStrategy = new()
                {
                    data = variableFundData,
                    isChanged = variableFundData.planHeaderID == PolicyData.planHeaderID &&
                                variableFundData.fundStrategyID != PolicyData.fundStrategyID
                }
            };


            // Dev comment:
            // Attach the amount entered by the user for direct update.
            loadPolicyFundAllocationRequest.additionalAmount = (decimal)request.totalAmount;

            // Dev comment:
            // Pass the backend's signed availableFunds back unchanged so the
            // recalc path can't recompute withdrawal vs additional from a
            // guessed signal — it just carries the truth.
            loadPolicyFundAllocationRequest.availableFunds = _availableFunds ?? new();


            // The snapshot request was marked Guaranteed above, and the request actually sent is
            // marked Guaranteed here as well.
            loadPolicyFundAllocationRequest.policyAllocationType = PolicyAllocationType.Guaranteed;

            await PolicyDetailView!
                .ExecuteRecalculateProcess(
                loadPolicyFundAllocationRequest,
                planFundOptionList);
        }
        catch (Exception ex)
        {

        }
        finally
        {
            #region -- Done --

            if (keepDialogOpen == false)
            {
                // Add 'loader' onto button.
                EnableSimulateButton(false);


                DialogHelper.HideDialog(Constants.Dialogs.FundAllocationDialogID);
            }
            #endregion
        }
    }

    /// <summary>
    /// This is async void like the amount path: the caller does not wait for it, and every
    /// exception is caught here.
    /// </summary>
    private async void HandleFundAllocationRecalculatePercentageRequested(object? sender, IList<PlanFundOptionData> planFundOptionList)
    {
        // The checks below run only in Allocate mode. Other modes go straight to building the
        // request.
        try
        {
            var mode = PolicyAllocationInformationSummaryCustomView.GetAllocationMode();

            if (mode == FundAllocationMode.Allocate)
            {
                #region -- Allocate Check --

                // Step 1: Validate the case for allocation, before being sent over.
                var incompleteFundsCount = 0;

                foreach (var planFundOption in planFundOptionList)
                {
                    // Dev comment:
                    // Amounts not allocated.
                    if ((planFundOption.allocatedAmount == 0)
                        && (planFundOption.allocationPercentage == 0))
                        incompleteFundsCount++;
                }

                // Dev comment:
                // Should all funds be unallocated, then display error.
                if (incompleteFundsCount == planFundOptionList.Count)
                {
                    EnableSimulateButton(false);

                    AppAlertHelper.ShowLocalizedAlert("Fund allocations require attention",
                                    "You still have to fillup all the funds with valid information " + Environment.NewLine +
                                    "and make sure the percentages are correct, before you proceed.", "OK", AlertType.Information);

                    return;
                }
                else
                {
                    EnableCreateAllocationButton(true);
                }

                // This check reads PolicyType from the named summary view, not this tab's
                // PolicyType field.
                if ((PolicyAllocationInformationSummaryCustomView.PolicyType == PolicyType.Variable)
                    && (PolicyAllocationInformationSummaryCustomView.GetAllocatedVariableFundCount() < 1))
                {
                    // A Variable policy needs at least one variable fund with an allocation before
                    // it can be sent. Create is turned off while that is not met.
                    EnableCreateAllocationButton(false);

                    AppAlertHelper.ShowLocalizedAlert("Allocation Information",
                                   "You still have to fillup all or at least on variable fund with valid information (percentage) " + Environment.NewLine +
                                   "before you proceed." + Environment.NewLine +
                                   "Or simply put back the default allocation, to save time.", "OK", AlertType.Information);

                    return;
                }
                #endregion
            }

            // Step 2: Good to build up the cases that needs recalculation.
            var request = PolicyAllocationInformationSummaryCustomView
                    .BuildSnapshotRequest(_policyID, PolicyType, false);

            // The snapshot is tagged VariableAccumulation, while the request actually sent is
            // tagged Variable below.
            request.policyAllocationType = PolicyAllocationType.VariableAccumulation;

            var variableFundData = PolicyDetailView!.GetVariableFundStrategyData()!;

            LoadPolicyFundAllocationRequest loadPolicyFundAllocationRequest = new()
            {
                policyID = _policyID,
                planHeader = request.planHeaderData,
                allocatedFunds = request.allocatedFunds,

                variableFundStrategy = variableFundData.strategyName,

                selectedVariableFundStrategy = new()
                {
                    data = variableFundData,

                    isChanged = variableFundData.planHeaderID == PolicyData.planHeaderID &&
                                variableFundData.fundStrategyID != PolicyData.fundStrategyID
                }
            };


            // Dev comment:
            // Attach the amount entered by the user for direct update.
            loadPolicyFundAllocationRequest.additionalAmount = (decimal)request.totalAmount;

            // Dev comment:
            // Pass the backend's signed availableFunds back unchanged so the
            // recalc path can't recompute withdrawal vs additional from a
            // guessed signal — it just carries the truth.
            loadPolicyFundAllocationRequest.availableFunds = _availableFunds ?? new();


            loadPolicyFundAllocationRequest.policyAllocationType = PolicyAllocationType.Variable;

            await PolicyDetailView!
                .ExecuteRecalculateProcess(
                loadPolicyFundAllocationRequest,
                planFundOptionList);
        }
        catch (Exception ex)
        {

        }
        finally
        {
            #region -- Done --

            // Add 'loader' onto button.
            EnableSimulateButton(false);

            DialogHelper.HideDialog(Constants.Dialogs.FundAllocationDialogID);
            #endregion
        }
    }

    #endregion
}
