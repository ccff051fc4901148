/*
 * Declares fund allocation operations for policies: synchronous checks and list builders that read
 * a Policy, and chart data built from an ObservableCollection of allocations. Asynchronous members
 * fetch interest data, check eligibility and post changes. Life and annuity policies use separate
 * fetch and post methods.
 */
using System.Collections.ObjectModel;
using PelveTra.Models;

namespace PelveTra.Business
{
    public interface IFundAllocationsManager : IBaseManager
    {
        bool HasAllocations(Policy policy);

        List<FundAllocationInfo> GetFundAllocationsList(Policy policy);

        List<ChartData> GetAllocationsChartData(ObservableCollection<FundAllocationInfo> allocationList);

        Task<ServiceResponse<InterestCreditedResponse>> FetchInterestCreditedInformation(InterestCreditedRequest interestCreditedRequest);

        Task<bool> IsEligibleForAllocationChange(Policy policy);

        Task<Dictionary<string, object>> GetFundInformationForLife(Policy policy);

        /// <summary>
        /// rearrange defaults to false when omitted.
        /// </summary>
        List<FundAllocationItem> GetFundAllocationsForAnnuity(Policy policy, bool rearrange = false);

        Task<ServiceResponse<string>> PostFundAllocationsForLife(Policy policy, List<FundAllocationItem> allocationChanges, SARChanges sarChanges, string existingFaveRider, string newFaveRider);

        Task<ServiceResponse<string>> PostFundAllocationsForAnnuity(Policy policy, List<FundAllocationItem> fundAllocationList, bool existingChangeTypeSelected, bool futureChangeTypeSelected);
    }
}
