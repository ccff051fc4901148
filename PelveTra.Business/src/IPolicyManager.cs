/*
 * Declares the policy operations callers rely on: building policy cards, loading details,
 * coverage, riders and projections, checking whether fund, loan and withdrawal requests are
 * allowed, submitting those requests, and fetching correspondence documents. Remote and rule
 * lookups are asynchronous. Values worked out from a Policy already in hand, such as net due,
 * owner and due days, return directly. Implementations must be disposable as well as meet
 * IBaseManager.
 */
using PelveTra.Models;
using System.Collections.ObjectModel;

namespace PelveTra.Business;
public interface IPolicyManager : IBaseManager, IDisposable
{
    #region Policy Details Methods

    Task<List<PolicyCard>> GetPolicyCards();
    Task<ServiceResponse<PolicyDetails>> FetchPolicyInformation(Policy policy);
    Task<List<string>> GetPolicyDetailsScreenTabList(Policy policy);
    /// <summary>
    /// Takes the premium due date as a string, not a DateTime, and returns a whole number of days.
    /// </summary>
    int GetPaymentDueDays(string premiumDueDate);
    Task<ServiceResponse<List<NewBusinessPolicyStatus>>> GetNBPolicyStatusList(NewBusinessPolicyStatusRequest nbPolicyStatusRequest);
    Task<ServiceResponse<ProjectionsResponse>> GetProjectionsData(ProjectionsRequest projectionsRequest);
    Party GetPolicyOwner(Policy policy);
    DetailsViewInfo GetCoverageDetails(Policy currentPolicy);
    RiderDetail GetRiderDetailInfo(PolicyDetails policyDetails);
    decimal GetNetDue(Policy currentPolicy);
    bool IsExcessPremiumProduct(Policy policy);
    #endregion

    #region Fund Request And Loan Request

    /// <summary>
    /// Only this fund request check is asynchronous; the loan and withdrawal checks below return a
    /// bool directly.
    /// </summary>
    Task<bool> IsEligibleForFundRequestBasedOnPolicyDetails(Policy policy);
    bool IsEligibleForLoanBasedOnPolicyDetails(Policy policy);
    Task<int> GetMinimumLoanAmount(Policy policy);
    /// <summary>
    /// The caller supplies both the total fund amount from the last year and the amount from the
    /// past fifteen days, and the same pair is taken by GetMaximumWithdrawalAmount.
    /// </summary>
    Task<decimal> GetMaximumLoanAmount(Policy policy, decimal totalFundAmountInLastYear, decimal pastFifteenDaysTransactionsAmount);
    Task<bool> IsStandardLoanTypeAllowed(Policy policy);
    Task<int> GetLoanTypeCode(string loanType);
    bool IsEligibleForWithDrawalBasedOnPolicyDetails(Policy policy);
    Task<int> GetMinimumWithdrawalAmount(Policy policy);
    Task<decimal> GetMaximumWithdrawalAmount(Policy policy, decimal totalFundAmountInLastYear, decimal pastFifteenDaysTransactionsAmount);
    /// <summary>
    /// Returns the kind of yearly total that GetMaximumLoanAmount and GetMaximumWithdrawalAmount
    /// take as an argument.
    /// </summary>
    Task<decimal> GetTotalOnlineFundAmountInLastYear(string policyNumber);
    Task<bool> CheckChangeAddressRequests(string policyNumber);
    Task<bool> CheckChangeBeneficiaryRequests(string policyNumber);
    Task<ServiceResponse<string>> SubmitChangeBeneficiaryRequest(ChangeBeneficiaryRequest changeBeneficiaryRequest);
    Task<List<string>> GetSTPAllowedSystemCodes();
    /// <summary>
    /// isLoan tells the check whether the fund amount is for a loan or for another fund request.
    /// </summary>
    Task<bool> IsSTPAllowedState(Party owner, decimal fundAmount, bool isLoan);
    Task<bool> HasPasswordChangedRecently();
    Task<int> GetFundRequestLimit(string key);
    Task<ServiceResponse<FundResponse>> SubmitFundRequest(FundRequest fundRequest);
    #endregion

    Task<ServiceResponse<CorrespondenceDocs>> GetCorrespondenceDocs(Policy policy);
    Task<ServiceResponse<MemoryStream>> GetDataStream(string documentId);
    /// <summary>
    /// Overloads GetDataStream, taking a Uri in place of a document id; both return a MemoryStream
    /// in a ServiceResponse.
    /// </summary>
    Task<ServiceResponse<MemoryStream>> GetDataStream(Uri uri);
    Task<ServiceResponse<CorrespondenceDocs>> GetDocuments(List<Policy> policyList);
    /// <summary>
    /// Returns nothing: it takes the active card collection and the fetched documents, such as the
    /// result of GetDocuments.
    /// </summary>
    void UpdatePolicyCardDocuments(ObservableCollection<PolicyCard> ActivePolicyCardList, CorrespondenceDocs docs);
}
