/*
 * Builds the fund allocation data shown for a policy and sends allocation changes to the web API.
 * GetFundAllocationsList turns the policy's fund info list into display items sorted by fund value
 * and caches them per policy number in BusinessFacade.Instance.PolicyFundAllocationList.
 * GetAllocationsChartData turns such items into pie slices whose total is capped at 100.
 * HasAllocations and IsEligibleForAllocationChange gate the screens; the second clears the shared
 * CustomerTransactionsHistory before looking for a request made today. Editable allocations come
 * from the getfunds service for life policies and from the policy's own fund list for annuities,
 * and both edit flows post through PostFundAllocations with FundValues built from each item's
 * StrategyValue and CurrentValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Maui.Graphics;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.Business
{
    public class FundAllocationsManager : BaseManager, IFundAllocationsManager
    {
        #region Constants

        /// <summary>
        /// Compared against the trimmed, upper-cased product name in IsEligibleForAllocationChange,
        /// so case and surrounding spaces in the source data do not matter.
        /// </summary>
        private const string SECURE_PLUS_LIFE = "SECUREPLUS LIFE";
        /// <summary>
        /// LN_ACCUMULATION and FUND_NUMBER only take effect together: GetFundAllocationsList skips
        /// a fund only when its number equals FUND_NUMBER exactly and its upper-cased name equals
        /// LN_ACCUMULATION.
        /// </summary>
        private const string LN_ACCUMULATION = "LN ACCUMULATION";
        private const string FUND_NUMBER = "199";
        /// <summary>
        /// Matched with Contains on upper-cased names, so any fund whose name includes this text
        /// counts as the basic strategy fund; the first such fund is moved to the end of both
        /// allocation lists.
        /// </summary>
        private const string BASIC_STRATEGY = "BASIC STRATEGY";
        private const string LOAN_COLLATERAL = "LOAN COLLATERAL";
        private const string SUMMIT_LIFE_PRODUCT = "SUMMITLIFE";
        /// <summary>
        /// NL and NY select the NY fund list in the template lookup only when the company code and
        /// the issue state both match.
        /// </summary>
        private const string NL = "NL";
        private const string NY = "NY";

        /// <summary>
        /// Funds 305 and 354 are hidden from the life allocation list once the policy's rate
        /// effective date reaches the configured RefValidation date.
        /// </summary>
        private static readonly List<int> HangSengFundNumbers = new List<int> { 305, 354 };
        /// <summary>
        /// Funds 308 and 358 are hidden from the life allocation list while the rate effective date
        /// is before the configured RefIULValidation date, unless the product matches
        /// SUMMIT_LIFE_PRODUCT.
        /// </summary>
        private static readonly List<int> USPaceSetterFundNumbers = new List<int> { 308, 358 };
        /// <summary>
        /// Funds 13 and 16 are suppressed in the annuity edit list from the configured suppress
        /// date on, and an existing allocation in them can also flag fund 7.
        /// </summary>
        private static readonly List<int> BamlBarclayFundNumbers = new List<int> { 13, 16 };

        #endregion

        #region Public Methods

        /// <summary>
        /// Check policy validity for fund allocation
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        public bool HasAllocations(Policy policy)
        {
            // The checks run in order and any single match rules the policy out; only after all of
            // them does the fund list decide.
            if (IsInactivePolicy(policy))
                return false;

            // CheckLifeProductClass is true for universal, whole and term life, so those classes
            // never report allocations here.
            if (CheckLifeProductClass(policy))
                return false;

            // A zero accumulated value excludes the policy unless it is a VAN14 annuity; a null
            // PolicyDetails makes the lifted comparison false, so such a policy passes on to the
            // null fund list check.
            if (IsNotVan14AndAccumulatedValueIsZero(policy))
                return false;

            // An interest type of F excludes VAN14 and variable annuities.
            if (IsVAN14InterestTypeFixedPolicy(policy))
                return false;

            if (policy.PolicyDetails?.FundInfoList == null)
                return false;

            // At least one fund with a non-blank name is still required.
            return HasValidFundNames(policy);
        }

        /// <summary>
        /// Get fund allocation list
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        public List<FundAllocationInfo> GetFundAllocationsList(Policy policy)
        {
            // Comes back empty when there is no fund list; if an exception is caught part way, the
            // items added so far are returned but nothing is cached.
            var result = new List<FundAllocationInfo>();

            try
            {
                // Get saved fund allocations
                if (BusinessFacade.Instance.PolicyFundAllocationList.HasValidItem(false) &&
                    BusinessFacade.Instance.PolicyFundAllocationList.TryGetValue(policy.PolicyNumber, out List<FundAllocationInfo> savedAllocations))
                {
                    // The cached list is returned as stored, so every caller gets the same item
                    // instances until the entry is removed or the dictionary replaced.
                    return savedAllocations;
                }

                // PolicyDetails itself is dereferenced here; if it is null the exception is logged
                // below and an empty list is returned.
                if (policy.PolicyDetails.FundInfoList == null)
                    return result;

                var policyDetails = policy.PolicyDetails;
                // Funds with blank names are dropped and the rest are ordered by FundValue,
                // largest first, which fixes the order in which colors are handed out.
                var fundInfoList = GetFundInfoList(policyDetails);

                if (fundInfoList == null)
                    return result;

                // Counts only funds actually added, so colors stay consecutive across skipped
                // funds: if the second fund is skipped, the third gets index 1.
                var fundColorindex = 0;

                foreach (var fundInfo in fundInfoList)
                {
                    if (IsLNAccumulationFund(fundInfo))
                        continue;

                    // A fund with zero value but a nonzero allocation is still shown; only funds
                    // with both at zero are left out.
                    if (fundInfo.FundValue == decimal.Zero && fundInfo.FundAllocation == decimal.Zero)
                        continue;

                    // AccumulatedValue, or AccumulatedCashValue when that is zero, is the
                    // denominator for each fund's percentage.
                    var accumulatedValue = GetAccumulatedValue(policyDetails);
                    // With FundValue 2500 and an accumulated value of 10000 this gives "25.00"; an
                    // exact match gives "100" with no decimals.
                    var fundAllocation = GetFundAllocation(fundInfo, accumulatedValue);
                    // A whole-number percent string, scaled by system code in
                    // GetRequestedAllocation.
                    var requestedAllocation = GetRequestedAllocation(policy, fundInfo);
                    var additionalFundDetails = GetAdditionalFundDetails(policy, fundInfo, requestedAllocation);
                    // Palette colors go by position; once the index passes the end of COLORS_ARRAY
                    // a random color is generated, so later funds get different colors each time
                    // the list is rebuilt.
                    var fundColor = GetFundColor(fundColorindex);

                    // Each item starts collapsed: details hidden, the plus icon, and an
                    // accessibility label ending in "link collapsed".
                    var allocationItem = new FundAllocationInfo
                    {
                        FundName = fundInfo.FundName.Trim(),
                        FundDescription = fundInfo.FundManagerName,
                        FundNumber = GetFundNumber(fundInfo),
                        FundAllocation = fundAllocation,
                        FundIndicator = fundInfo.FundIndicator,
                        FundValue = fundInfo.FundValue.ToAmountFormat(true),
                        RequestedAllocation = requestedAllocation,
                        AdditionalFundDetails = additionalFundDetails,
                        IsBasicStrategyDescVisible = IsBasicStrategyVisible(policy, fundInfo),
                        IsFundInfoDetailsVisible = false,
                        AccessbilityFundStack = fundInfo.FundName.Trim() + " link collapsed",
                        IdentifierColor = fundColor,
                        FundInfoSummaryColor = fundColor,
                        SeperatorColor = Color.FromArgb("#F1F1F1"),
                        ExpandCollapseImageSource = "plus_icon.png"
                    };

                    result.Add(allocationItem);
                    fundColorindex++;
                }

                // Move basic strategy fund to the last
                var basicStrategy = result.FirstOrDefault(item => item.FundName.ToUpper().Contains(BASIC_STRATEGY));
                // Only the first matching fund is moved; it keeps the color assigned by its value
                // rank, not one for its new position.
                if (basicStrategy != null)
                {
                    result.Remove(basicStrategy);
                    result.Add(basicStrategy);
                }

                // Save
                if (!BusinessFacade.Instance.PolicyFundAllocationList.HasValidItem(false))
                {
                    // The dictionary is replaced only when it is missing or has no valid item;
                    // otherwise entries for other policies are kept.
                    BusinessFacade.Instance.PolicyFundAllocationList = new Dictionary<string, List<FundAllocationInfo>>();
                }

                // A copy of the list is stored, so reordering the returned list does not reorder
                // the cache, although both lists hold the same item objects.
                BusinessFacade.Instance.PolicyFundAllocationList.Add(policy.PolicyNumber, result.ToList());
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failure looks the same to the caller as a
                // policy without funds.
                Logger.LogError(ex);
            }

            return result;
        }

        /// <summary>
        /// Get fund allocation chart data
        /// </summary>
        /// <param name="allocationList"></param>
        /// <returns></returns>
        public List<ChartData> GetAllocationsChartData(ObservableCollection<FundAllocationInfo> allocationList)
        {
            // Left empty on any exception, including the parse failure described below.
            var entries = new List<ChartData>();

            try
            {
                // Running total of the drawn percentages; slices are trimmed so that it stops at
                // 100.
                var totalPercentage = 0.0m;
                // Slices are drawn from the largest allocation down. decimal.Parse here uses the
                // current culture and throws on a non-numeric allocation, which empties the chart
                // through the catch below. The parse on the next lines also uses the current
                // culture but defaults to 0 instead.
                foreach (var fundInfo in allocationList.OrderByDescending(item => decimal.Parse(item.FundAllocation)).ToList())
                {
                    if (totalPercentage >= 100.0m)
                        break;

                    decimal fundAllocation;
                    decimal.TryParse(fundInfo.FundAllocation, NumberStyles.Currency, CultureInfo.CurrentCulture, out fundAllocation);

                    // Because items are sorted largest first, such a fund comes first; it fills
                    // the circle as two halves of 50 in its color, and the remainder slice added
                    // after the loop then has size 0.
                    if (fundAllocation >= 100.0m)
                    {
                        entries.Add(new ChartData(50, fundInfo.IdentifierColor));
                        entries.Add(new ChartData(50, fundInfo.IdentifierColor));

                        totalPercentage = totalPercentage + 100.0m;
                        break;
                    }

                    // Trims the last slice so the total lands on 100: with allocations 60 and 50,
                    // the second slice is drawn as 40.
                    if (totalPercentage + fundAllocation > 100.0m)
                    {
                        fundAllocation = 100.0m - totalPercentage;
                    }

                    entries.Add(new ChartData(fundAllocation, fundInfo.IdentifierColor));
                    totalPercentage = totalPercentage + fundAllocation;
                }

                // The rest of the circle is drawn in a dark neutral color: allocations 30 and 20
                // give slices 30, 20 and a remainder of 50. When the total is exactly 100, a
                // zero-size slice is still added.
                if (totalPercentage <= 100.0m)
                    entries.Add(new ChartData(100.0m - totalPercentage, Color.FromArgb("#3F403C")));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return entries;
        }

        /// <summary>
        /// Fetch interest credited information
        /// </summary>
        /// <param name="interestCreditedRequest"></param>
        /// <returns></returns>
        public async Task<ServiceResponse<InterestCreditedResponse>> FetchInterestCreditedInformation(InterestCreditedRequest interestCreditedRequest)
        {
            ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.FetchInterestCreditedInformation,
                RequestType = WebServiceRequestType.WebApi
            };

            // The path embeds the user name held in BusinessFacade, so that name must be set
            // before this is called.
            var path = string.Format("customers/{0}/policies/creditinterestdetails/v1", BusinessFacade.Instance.UserName);
            return await InvokeWebService<InterestCreditedResponse>(serviceUrlInfo, path, interestCreditedRequest, true);
        }

        /// <summary>
        /// Check policy is eligible for allocation change or not
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        public async Task<bool> IsEligibleForAllocationChange(Policy policy)
        {
            // Check policy is eligible for transactions
            if (!IsEligibileForPolicyTransactions(policy))
                return false;

            // Check policy is either Life/VTG type
            if (!policy.IsIndexUniversalLife && policy.SystemCode != "LSWVTG")
                return false;

            // Check SPD policy eligibility
            if (policy.IsSPDAnnuity)
            {
                // SPD annuities must be more than a year past issue; one issued exactly a year
                // before today still returns false.
                if (policy.PolicyDetails.PolicyIssueDate.ToDate() >= DateTime.Today.AddYears(-1))
                    return false;
            }

            // Check policy is SecurePlus Policy
            if (policy.ProductName?.Trim().ToUpper() == SECURE_PLUS_LIFE)
                return false;

            // Check status eligibility
            if (!Constants.VTG_CHANGE_ALLOCATION_ELIGIBLE_STATUS.Contains(policy.PolicyStatusCode))
                return false;

            // Check policy is signature required
            var signatureCode = policy.PolicyDetails.SignatureCode?.Trim().ToUpper();
            // Signature codes D and A block the change; the code is trimmed and upper-cased first,
            // so " d " also blocks, while a null code passes.
            if (signatureCode == "D" || signatureCode == "A")
                return false;

            // Check VTG policy is assigned or not
            if (policy.SystemCode?.Trim().ToUpper() == "LSWVTG")
            {
                // Only LSWVTG policies are blocked by a collateral assignment indicator of A; the
                // indicator is upper-cased but not trimmed.
                if (policy.PolicyDetails.CollateralAssignIndicator?.ToUpper() == "A")
                    return false;
            }

            // Check pending request
            BusinessFacade.Instance.CustomerTransactionsHistory = null;
            // The shared CustomerTransactionsHistory is set to null just before this lookup, so no
            // history stored earlier is left in it while the pending-request check runs.
            if (await HasExistingChangeAllocationRequests(policy.PolicyNumber))
                return false;

            // Reached only after every check above has passed, including the network lookup for a
            // pending request.
            return true;
        }

        /// <summary>
        /// Get fund information for life
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, object>> GetFundInformationForLife(Policy policy)
        {
            try
            {
                // getfunds is called with PolicyType Annuity for LSWVTG policies and Life for all
                // others.
                var response = await GetFundAllocations(policy);

                // A failed call, a missing allocation block or an empty FundInfo gives an empty
                // dictionary, the same result as an exception, so an empty dictionary stands for
                // both no data and failure.
                if (!response.IsSuccess || response.Result?.FundAllocation == null ||
                    !response.Result.FundAllocation.FundInfo.HasValidItem(false))
                {
                    return new Dictionary<string, object>();
                }

                var fundAllocations = new List<FundAllocationItem>();
                // The product name is normalized the same way as the template product names it is
                // compared with, so the two can match despite punctuation or case.
                var fundList = await GetSitecoreFundList(policy.DerivedCompanyCode, policy.ProductName.TrimSpecialCharacters(true).ToUpper(),
                                                         policy.PlanCode?.Trim(), policy.PolicyIssueState?.Trim());
                foreach (var fundItem in response.Result.FundAllocation.FundInfo)
                {
                    // Hidden funds are left out of the list entirely rather than shown at zero.
                    if (ShouldHideHangSengFunds(fundItem.FundNumber, policy) || ShouldHideUSPacesetterFunds(fundItem.FundNumber, policy))
                        continue;

                    // A template fund with the same number, compared as text, supplies the display
                    // name; with no template list or no match, the service's own name is kept.
                    var fundInfo = fundList != null ? fundList.FirstOrDefault(item => item.FundNumber == fundItem.FundNumber.ToString()) : null;
                    var fundName = fundInfo != null ? fundInfo.FundName : fundItem.FundName;
                    // FundAllocationPercentage is a fraction: 0.255 becomes 25.5 and rounds to 26,
                    // while Math.Round rounds a half to even, so 0.125 gives 12.
                    var allocationPercentage = Convert.ToInt16(Math.Round(fundItem.FundAllocationPercentage * 100));

                    // Current, strategy and slider values start equal, so an unedited item posts
                    // the same new and old percent.
                    var allocationItem = new FundAllocationItem
                    {
                        FundNumber = fundItem.FundNumber.ToString(),
                        StrategyName = fundName,
                        CurrentValue = allocationPercentage,
                        StrategyValue = allocationPercentage,
                        SliderStrategyValue = allocationPercentage
                    };

                    fundAllocations.Add(allocationItem);
                }

                // Keys are read by string; SARStatus is passed through from the response
                // unchanged.
                return new Dictionary<string, object>
                {
                    { "SARStatus", response.Result.SARStatus },
                    { "FundList", fundAllocations }
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new Dictionary<string, object>();
            }
        }
        
        /// <summary>
        /// Get fund allocations for annuity
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="rearrange"></param>
        /// <returns></returns>
        public List<FundAllocationItem> GetFundAllocationsForAnnuity(Policy policy, bool rearrange = false)
        {
            // Stays empty if the fund list comes back null, because the loop then throws, the
            // error is logged and this empty list is returned.
            var fundAllocations = new List<FundAllocationItem>();

            try
            {
                var allocationInfoList = GetCompleteFundAllocationsList(policy);
                var suppressedFundWithExistingAllocationAvailable = false;

                foreach (var allocationInfo in allocationInfoList)
                {
                    // RequestedAllocation is parsed with the current culture and rounded: "25"
                    // becomes 25, and a non-numeric value counts as 0.
                    var currentValue = decimal.TryParse(allocationInfo.RequestedAllocation, out var currentDecimalValue)
                                                                                        ? Convert.ToInt16(Math.Round(currentDecimalValue)) : 0;

                    var isCurrentValueExists = currentValue > 0;
                    var isSuppressed = false;

                    // The flag for an existing allocation in funds 13 or 16 is set from the
                    // allocation alone, even before the suppress date makes isSuppressed true.
                    if (BamlBarclayFundNumbers.Contains(allocationInfo.FundNumber))
                    {
                        isSuppressed = ShouldSuppressBamlBarclayFunds();

                        if (isCurrentValueExists)
                            suppressedFundWithExistingAllocationAvailable = true;
                    }

                    // availableValue keeps the real current percentage while the strategy and
                    // slider values drop to 0 for suppressed funds; a suppressed fund at 30 posts
                    // old 30 and new 0 unless edited.
                    var availableValue = currentValue;

                    if (isSuppressed)
                        currentValue = 0;

                    var allocationItem = new FundAllocationItem
                    {
                        FundNumber = allocationInfo.FundNumber.ToString(),
                        StrategyName = allocationInfo.FundName,
                        CurrentValue = availableValue,
                        StrategyValue = currentValue,
                        SliderStrategyValue = currentValue,
                        IsSuppressedFund = isSuppressed,
                        IsSuppressedFundWithExistingAllocation = isSuppressed && isCurrentValueExists
                    };

                    fundAllocations.Add(allocationItem);
                }

                // Without rearrange the list keeps the source order, with the basic strategy fund
                // last, and the fund 7 flag below is never applied.
                if (!rearrange)
                    return fundAllocations;

                // Suppressed items are moved to the end, after all unsuppressed ones.
                if (fundAllocations.Any(item => item.IsSuppressedFund))
                {
                    var suppressedFundItems = fundAllocations.Where(item => item.IsSuppressedFund).Clone();
                    fundAllocations.RemoveAll(item => item.IsSuppressedFund);
                    fundAllocations.AddRange(suppressedFundItems);
                }

                // Fund 7 is also flagged as suppressed when fund 13 or 16 holds an existing
                // allocation and the policy's loan payoff is above zero; it is not moved. Its
                // FundNumber always parses, because it was produced from an int.
                var loanCollateralItem = fundAllocations.FirstOrDefault(item => Convert.ToInt16(item.FundNumber) == 7);
                if (loanCollateralItem != null && suppressedFundWithExistingAllocationAvailable)
                {
                    if (policy.PolicyDetails.TotalLoanPayoff > 0)
                        loanCollateralItem.IsSuppressedFund = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return fundAllocations;
        }

        /// <summary>
        /// Post fund allocations for life
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="allocationChanges"></param>
        /// <param name="sarChanges"></param>
        /// <param name="existingFaveRider"></param>
        /// <param name="newFaveRider"></param>
        /// <returns></returns>
        public async Task<ServiceResponse<string>> PostFundAllocationsForLife(Policy policy, List<FundAllocationItem> allocationChanges, SARChanges sarChanges,
                                                                               string existingFaveRider, string newFaveRider)
        {
            var futureAllocation = new FutureAllocation();

            // With no changes the request carries a FutureAllocation with default fields, without
            // FundValues and without the Y flag, so only the rider elections and SAR changes carry
            // data.
            if (allocationChanges.HasValidItem(false))
            {
                var updatedFundValues = GetUpdatedFundValues(allocationChanges);
                futureAllocation.FundValues = updatedFundValues;
                futureAllocation.FutureLEChange = "Y";
            }

            // LastName comes from the current customer in BusinessFacade, which must be set before
            // posting.
            var request = new PostFundAllocationsRequest
            {
                PolicyNumber = policy.PolicyNumber,
                CompanyCode = policy.DerivedCompanyCode,
                PolicyType = "Life",
                LastName = BusinessFacade.Instance.CurrentCustomer.LastName,
                CurrentFaveElection = existingFaveRider,
                NewFaveElection = newFaveRider,
                FutureAllocation = futureAllocation,
                SARChanges = sarChanges
            };

            return await PostFundAllocations(request);
        }

        /// <summary>
        /// Post fund allocations for annuity
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="fundAllocationList"></param>
        /// <param name="existingChangeTypeSelected"></param>
        /// <param name="futureChangeTypeSelected"></param>
        /// <returns></returns>
        public async Task<ServiceResponse<string>> PostFundAllocationsForAnnuity(Policy policy, List<FundAllocationItem> fundAllocationList,
                                                                                  bool existingChangeTypeSelected, bool futureChangeTypeSelected)
        {
            var request = new PostFundAllocationsRequest
            {
                PolicyNumber = policy.PolicyNumber,
                CompanyCode = policy.DerivedCompanyCode,
                PolicyType = "Annuity",
                LastName = BusinessFacade.Instance.CurrentCustomer.LastName
            };

            // When both change types are selected, the transfer and the future allocation share
            // this one FundValues object; with neither selected, the request carries no fund data.
            var updatedFundValues = GetUpdatedFundValues(fundAllocationList);

            if (existingChangeTypeSelected)
            {
                request.FundTransfer = new FundTransfer
                {
                    FundValues = updatedFundValues
                };
            }

            if (futureChangeTypeSelected)
            {
                request.FutureAllocation = new FutureAllocation
                {
                    FundValues = updatedFundValues,
                    FutureLEChange = "Y"
                };
            }

            return await PostFundAllocations(request);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Get fund allocations
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        private async Task<ServiceResponse<GetFundAllocationsResponse>> GetFundAllocations(Policy policy)
        {
            // Returned only when building or sending the request throws; failures that
            // InvokeWebService reports come back as its own response.
            var errorResponse = new ServiceResponse<GetFundAllocationsResponse>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                var serviceUrlInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.GetFundAllocations,
                    RequestType = WebServiceRequestType.WebApi
                };
                
                var request = new GetFundAllocationsRequest
                {
                    PolicyNumber = policy.PolicyNumber,
                    CompanyCode = policy.DerivedCompanyCode,
                    PolicyType = policy.SystemCode == "LSWVTG" ? "Annuity" : "Life"
                };

                var path = "customers/funds/getfunds/v1";
                return await InvokeWebService<GetFundAllocationsResponse>(serviceUrlInfo, path, request, true);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Get complete fund allocations list
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        private List<FundAllocationInfo> GetCompleteFundAllocationsList(Policy policy)
        {
            // Returns null rather than an empty list when the fund list is missing or an exception
            // occurs.
            try
            {
                if (policy.PolicyDetails.FundInfoList == null)
                    return null;

                var allocationInfoList = new List<FundAllocationInfo>();

                foreach (var fundInfo in policy.PolicyDetails.FundInfoList)
                {
                    // Unlike the display list, funds are kept regardless of value and in source
                    // order; only blank numbers and numbers in the ineligible set are skipped.
                    if (string.IsNullOrWhiteSpace(fundInfo.FundNumber))
                        continue;

                    if (Constants.LSWVTG_CHANGE_ALLOCATIONS_INELIGIBLE_FUNDS.Contains(fundInfo.FundNumber))
                        continue;

                    var requestedAllocation = GetRequestedAllocation(policy, fundInfo);
                    var allocationInfo = new FundAllocationInfo
                    {
                        FundName = fundInfo.FundName.Trim(),
                        FundNumber = GetFundNumber(fundInfo),
                        RequestedAllocation = requestedAllocation
                    };

                    allocationInfoList.Add(allocationInfo);
                }

                // Same rule as the display list: the first basic strategy fund goes last.
                var basicStrategy = allocationInfoList.FirstOrDefault(item => item.FundName.ToUpper().Contains(BASIC_STRATEGY));
                if (basicStrategy != null)
                {
                    allocationInfoList.Remove(basicStrategy);
                    allocationInfoList.Add(basicStrategy);
                }

                return allocationInfoList;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Check fund should be hide or not based on hangseng validation
        /// </summary>
        /// <param name="fundNumber"></param>
        /// <param name="policy"></param>
        /// <returns></returns>
        private bool ShouldHideHangSengFunds(int fundNumber, Policy policy)
        {
            if (!HangSengFundNumbers.Contains(fundNumber))
                return false;

            // GetRateEffectiveDate maps "0" to DateTime.MinValue; a MinValue rate date or
            // reference date keeps the fund visible.
            var rateEffectiveDate = GetRateEffectiveDate(policy);
            if (rateEffectiveDate == DateTime.MinValue)
                return false;

            var refValidationStr = BusinessFacade.Instance.CustomerAppMasterConfiguration.ChangeAllocationConfiguration.RefValidation;
            var refValidationDate = refValidationStr != "0" ? refValidationStr.ToDateTime() : DateTime.MinValue;
            if (refValidationDate == DateTime.MinValue)
                return false;

            // Hidden from the reference date onward, so a rate date equal to the reference date
            // hides the fund.
            return rateEffectiveDate >= refValidationDate;
        }

        /// <summary>
        /// Check fund should be hide or not based on us pacesetter validation
        /// </summary>
        /// <param name="fundNumber"></param>
        /// <param name="policy"></param>
        /// <returns></returns>
        private bool ShouldHideUSPacesetterFunds(int fundNumber, Policy policy)
        {
            if (!USPaceSetterFundNumbers.Contains(fundNumber))
                return false;

            // Products matching the constant after normalization always see these funds.
            if (policy.ProductName?.TrimSpecialCharacters(true).ToUpper() == SUMMIT_LIFE_PRODUCT)
                return false;

            var rateEffectiveDate = GetRateEffectiveDate(policy);
            // The opposite default to the previous rule: a missing rate date or reference date
            // hides the fund.
            if (rateEffectiveDate == DateTime.MinValue)
                return true;

            var refIULValidationStr = BusinessFacade.Instance.CustomerAppMasterConfiguration.ChangeAllocationConfiguration.RefIULValidation;
            var refIULValidationDate = refIULValidationStr != "0" ? refIULValidationStr.ToDateTime() : DateTime.MinValue;
            if (refIULValidationDate == DateTime.MinValue)
                return true;

            // Hidden only strictly before the reference date; a rate date equal to it keeps the
            // fund visible.
            return rateEffectiveDate < refIULValidationDate;
        }

        /// <summary>
        /// Check should suppress BAML Barclay fund
        /// </summary>
        /// <returns></returns>
        private bool ShouldSuppressBamlBarclayFunds()
        {
            // Compared with the local date; a MinValue suppress date turns suppression off.
            var suppressDate = BusinessFacade.Instance.CustomerAppMasterConfiguration.ChangeAllocationConfiguration.BamlBarclaySuppressDate.ToDate();
            if (suppressDate == DateTime.MinValue)
                return false;

            // Suppression starts on the suppress date itself.
            return DateTime.Today >= suppressDate;
        }

        /// <summary>
        /// Get sitecore fund list
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="productName"></param>
        /// <param name="planCode"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        private async Task<List<FundDetails>> GetSitecoreFundList(string companyCode, string productName, string planCode, string state)
        {
            try
            {
                // Templates come from ConfigurationHandler here, while the hide and suppress rules
                // read BusinessFacade.Instance.CustomerAppMasterConfiguration directly.
                var config = await ConfigurationHandler.GetCustomerAppMasterConfiguration(false);
                if (config?.ChangeAllocationConfiguration?.AllocationTemplateList == null)
                    return null;

                var templates = config.ChangeAllocationConfiguration.AllocationTemplateList.Where(item => item.CompanyCode == companyCode);

                if (!templates.HasValidItem(false))
                    return null;

                var matchingTemplates = new List<AllocationTemplate>();

                // A template is added once for each of its products that matches, so it can appear
                // more than once; only the first match below is used, so the duplicates do not
                // change the result.
                foreach (var template in templates)
                {
                    foreach (var templateProduct in template.Products)
                    {
                        if (productName == templateProduct.TrimSpecialCharacters(true).ToUpper())
                        {
                            matchingTemplates.Add(template);
                        }
                    }
                }

                if (!matchingTemplates.Any())
                    return null;
                
                // A template listing the plan code wins over a template with no plan codes, which
                // serves as the default: with A listing X and Y and B listing none, plan Y picks A
                // and plan Z falls back to B.
                var matchingTemplate = matchingTemplates.FirstOrDefault(item => item.PlanCodes.Contains(planCode)) ??
                                       matchingTemplates.FirstOrDefault(item => item.PlanCodes.Count == 0);

                if (matchingTemplate == null)
                    return null;

                // Only company NL with state NY gets NYFunds; every other combination gets
                // OtherFunds.
                return companyCode == NL && state == NY ? matchingTemplate.NYFunds : matchingTemplate.OtherFunds;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Get rate effective date
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        private DateTime GetRateEffectiveDate(Policy policy)
        {
            var rateEffectiveDateString = policy.PolicyDetails.RateEffectiveDate;
            // Only the literal "0" is special-cased; any other string goes to ToDateTime
            // unchanged.
            return rateEffectiveDateString != "0" ? rateEffectiveDateString.ToDateTime() : DateTime.MinValue;
        }

        /// <summary>
        /// Get updated fund values
        /// </summary>
        /// <param name="fundAllocationList"></param>
        /// <returns></returns>
        private static FundValues GetUpdatedFundValues(List<FundAllocationItem> fundAllocationList)
        {
            // Every item is sent, changed or not: FundPercent is the new StrategyValue and
            // OldFundPercent is CurrentValue, both converted with ToString().
            var fundDetailsList = new List<FundDetails>();

            foreach (var fundAllocation in fundAllocationList)
            {
                var fundDetails = new FundDetails
                {
                    FundNumber = fundAllocation.FundNumber,
                    FundName = fundAllocation.StrategyName,
                    FundPercent = fundAllocation.StrategyValue.ToString(),
                    OldFundPercent = fundAllocation.CurrentValue.ToString()
                };

                fundDetailsList.Add(fundDetails);
            }

            return new FundValues
            {
                FundInfo = fundDetailsList
            };
        }

        /// <summary>
        /// Post fund allocations
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<ServiceResponse<string>> PostFundAllocations(PostFundAllocationsRequest request)
        {
            ServiceUrlInfo serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.PostFundAllocations,
                RequestType = WebServiceRequestType.WebApi
            };

            // The user name in the path must be set in BusinessFacade before posting.
            var path = string.Format("customers/{0}/funds/updatefunds/v1", BusinessFacade.Instance.UserName);
            return await InvokeWebService<string>(serviceUrlInfo, path, request, true);
        }

        /// <summary>
        /// Check policy isactive or not
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        private static bool IsInactivePolicy(Policy policy) => policy.IsInactive || policy.IsNoInfo || policy.IsRestricted;

        /// <summary>
        /// Check policy is life type object or not
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        private static bool CheckLifeProductClass(Policy policy) => policy.IsUniversalLife || policy.IsWholeLife || policy.IsTermLife;

        /// <summary>
        /// Check policy 'isnot' van14 and accumulated value is zero
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        private static bool IsNotVan14AndAccumulatedValueIsZero(Policy policy) => !policy.IsVAN14Annuity && policy.PolicyDetails?.AccumulatedValue == 0;

        /// <summary>
        /// Check policy is van14 interest typr fixed or not
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        private static bool IsVAN14InterestTypeFixedPolicy(Policy policy)
        {
            // The interest type is upper-cased but not trimmed, and a null type never excludes the
            // policy.
            return (policy.IsVAN14Annuity || policy.IsVariableAnnuity) && policy.InterestType?.ToUpper() == "F";
        }

        /// <summary>
        /// Check fund info list contains valid name or not
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        private static bool HasValidFundNames(Policy policy) 
            => policy.PolicyDetails?.FundInfoList != null && policy.PolicyDetails.FundInfoList.Any(item => !string.IsNullOrWhiteSpace(item.FundName));

        /// <summary>
        /// Convert and return fund number in integer
        /// </summary>
        /// <param name="fundInfo"></param>
        /// <returns></returns>
        private static int GetFundNumber(FundInformation fundInfo)
        {
            // Blank or non-digit numbers give 0, and "012" gives 12.
            return !string.IsNullOrWhiteSpace(fundInfo.FundNumber) && fundInfo.FundNumber.ToCharArray().All(char.IsDigit) ?
                                  int.Parse(fundInfo.FundNumber) : 0;
        }

        /// <summary>
        /// Order fund information list by fund value
        /// </summary>
        /// <param name="policyDetails"></param>
        /// <returns></returns>
        private static IOrderedEnumerable<FundInformation> GetFundInfoList(PolicyDetails policyDetails)
        {
            // OrderByDescending is stable, so funds with equal values keep their source order.
            return policyDetails.FundInfoList.Where(item => !string.IsNullOrWhiteSpace(item.FundName)).OrderByDescending(item => item.FundValue);
        }

        /// <summary>
        /// True only when the number equals FUND_NUMBER exactly, without trimming, and the
        /// upper-cased name equals LN_ACCUMULATION.
        /// </summary>
        private static bool IsLNAccumulationFund(FundInformation fundInfo)
        {
            return fundInfo.FundNumber != null && fundInfo.FundNumber.Equals(FUND_NUMBER) && fundInfo.FundName.ToUpper() == LN_ACCUMULATION;
        }

        /// <summary>
        /// Return accumulation value
        /// </summary>
        /// <param name="policyDetails"></param>
        /// <returns></returns>
        private static decimal GetAccumulatedValue(PolicyDetails policyDetails)
        {
            // AccumulatedValue wins when it is nonzero, otherwise AccumulatedCashValue; the result
            // is 0 when both are zero.
            var accumulatedValue = 0.0m;
            if (policyDetails.AccumulatedValue != decimal.Zero)
            {
                accumulatedValue = policyDetails.AccumulatedValue;
            }
            else if (policyDetails.AccumulatedCashValue != decimal.Zero)
            {
                accumulatedValue = policyDetails.AccumulatedCashValue;
            }

            return accumulatedValue;
        }

        /// <summary>
        /// An exact match returns "100"; otherwise value divided by accumulated value times 100,
        /// with two decimals in the current culture: 3333 of 10000 gives "33.33".
        /// </summary>
        private static string GetFundAllocation(FundInformation fundInfo, decimal accumulatedValue)
        {
            return fundInfo.FundValue == accumulatedValue ? "100" : string.Format("{0:0.00}", ((fundInfo.FundValue / accumulatedValue) * 100));
        }

        /// <summary>
        /// LSWVTG and FAST hold whole percents and other systems hold fractions: 0.25 on a life
        /// policy and 25 on LSWVTG both give "25". The "0" format rounds half away from zero.
        /// </summary>
        private static string GetRequestedAllocation(Policy policy, FundInformation fundInfo)
        {
            var systemCode = policy.SystemCode.Trim().ToUpper();
            var multiplier = systemCode == "LSWVTG" || systemCode == "FAST" ? 1 : 100;
            return string.Format("{0:0}", (fundInfo.FundAllocation * multiplier));
        }

        private static List<AdditionalFundInfo> GetAdditionalFundDetails(Policy policy, FundInformation fundInfo, string requestedAllocation)
        {
            var lstAdditionFundInfo = new List<AdditionalFundInfo>()
            {
                new AdditionalFundInfo("Current Value", fundInfo.FundValue.ToAmountFormat(true), true)
            };

            var fundNameUpper = fundInfo.FundName.Trim().ToUpper();
            // Basic strategy and loan collateral funds get no requested allocation row.
            if (!fundNameUpper.Contains(BASIC_STRATEGY) && !fundNameUpper.Contains(LOAN_COLLATERAL))
            {
                lstAdditionFundInfo.Add(new AdditionalFundInfo("Requested Allocation", $"{requestedAllocation}%", true));
            }

            // The trigger rate row appears only for annuities with a positive rate.
            if (policy.IsAnnuity && fundInfo.PerformanceTriggerRate > 0)
            {
                lstAdditionFundInfo.Add(new AdditionalFundInfo("Performance Trigger Rate", $"{fundInfo.PerformanceTriggerRate}%", false));
            }

            // Rows are laid out two per line: an even count flags the last two rows as IsLastRow,
            // an odd count flags only the final one. Current Value plus Requested Allocation flags
            // both; adding a trigger rate flags only that row.
            if (lstAdditionFundInfo.Count % 2 == 0)
            {
                foreach (var fundInfoItem in lstAdditionFundInfo.TakeLast(2))
                {
                    fundInfoItem.IsLastRow = true;
                }
            }
            else
            {
                var addFundInfo = lstAdditionFundInfo.LastOrDefault();
                if (addFundInfo != null)
                    addFundInfo.IsLastRow = true;
            }

            return lstAdditionFundInfo;
        }

        /// <summary>
        /// Palette colors by index; past the end of the palette each channel comes from
        /// Helpers.GetRandomNumber within the given bounds, so the color differs between calls.
        /// </summary>
        private static Color GetFundColor(int index)
        {
            if (index >= Constants.Color.COLORS_ARRAY.Length)
            {
                return Color.FromRgb(Helpers.GetRandomNumber(40, 256), Helpers.GetRandomNumber(80, 256), Helpers.GetRandomNumber(20, 256));
            }

            return Color.FromArgb(Constants.Color.COLORS_ARRAY[index]);
        }

        /// <summary>
        /// The description shows only on basic strategy funds of policies whose product class is
        /// indexed universal life.
        /// </summary>
        private static bool IsBasicStrategyVisible(Policy policy, FundInformation fundInfo)
        {
            if (!string.IsNullOrWhiteSpace(fundInfo.FundName) && fundInfo.FundName.Trim().ToUpper().Contains(BASIC_STRATEGY))
            {
                return policy.ProductClass?.Trim().ToUpper() == "INDEXED UNIVERSAL LIFE";
            }

            return false;
        }

        /// <summary>
        /// Checks whether exisiting change allocation request is exist or not
        /// </summary>
        /// <param name="policyNumber"></param>
        /// <returns></returns>
        private async Task<bool> HasExistingChangeAllocationRequests(string policyNumber)
        {
            // A null history response counts as no pending request, so a failed lookup does not
            // block the change.
            var customerTransactionsResponse = await GetCustomerTransactionsHistory();
            if (customerTransactionsResponse == null)
                return false;

            var changeAllocationRequests = customerTransactionsResponse.MELLELIAData?.ChangeAllocationRequests;
            if (changeAllocationRequests == null || changeAllocationRequests.Count == 0)
                return false;

            // Only this policy's requests dated today count: the request's converted date is
            // compared with the current UTC date, so a request from an earlier day does not block.
            return changeAllocationRequests.Where(item => item.PolicyNumber == policyNumber)
                                            .Any(item => item.RequestDateConverted.Date == DateTime.UtcNow.Date);
        }
        #endregion
    }
}
