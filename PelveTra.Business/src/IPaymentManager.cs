/*
 * Declares the payment operations available to callers: reading payment and bank master data,
 * building PaymentInfo objects from a policy and its bank master, looking up transactions and bank
 * details, and submitting, deleting or updating payments. Remote operations return a
 * ServiceResponse wrapper inside a Task. Lookups that take their data as arguments or by policy
 * number return plain values. Implementations must be disposable as well as meet IBaseManager.
 */
using PelveTra.Models;
using System.Collections.ObjectModel;

namespace PelveTra.Business;
public interface IPaymentManager : IBaseManager, IDisposable
{
    Task<ServiceResponse<List<PaymentInfo>>> GetPaymentInfoList();
    /// <summary>
    /// freshFetch defaults to false, so a caller that needs a new fetch must pass true.
    /// </summary>
    Task<ServiceResponse<BankMaster>> FetchBankMasterDetails(bool freshFetch = false);
    /// <summary>
    /// hasNoBilling defaults to false; its value can come from HasNoBilling, which is declared
    /// next.
    /// </summary>
    PaymentInfo GetPaymentInfo(Policy policy, BankMaster bankMasterDetails, string loanCode, string paymentType, string paymentDueDate, string paymentDueAmount, string paymentFrequency, bool hasNoBilling = false);
    /// <summary>
    /// Gives back two results from one call: the bool answer, and the frequency through the out
    /// parameter.
    /// </summary>
    bool HasNoBilling(Policy policy, string paymentDueAmount, out string frequency);
    /// <summary>
    /// This overload takes only the bank master; the next one also takes a Policy.
    /// </summary>
    List<PolicyTransaction> GetPaymentsUnderProcessing(BankMaster bankMasterDetails);
    List<PolicyTransaction> GetPaymentsUnderProcessing(Policy policy, BankMaster bankMasterDetails);
    Payor GetBankMasterPayorForPolicy(string policyNumber);
    string GetBankAccountType(string accountType);
    string GetBankAccountTypeCode(string accountType);
    bool HasAccountTypeMatch(string accountType1, string accountType2);
    /// <summary>
    /// The bool result comes with three out values: account details, account holder and last
    /// updated date.
    /// </summary>
    bool GetBankDetails(string policyNumber, out BankAccountDetails accountDetails, out string accountHolder, out string lastUpdatedDate);
    /// <summary>
    /// Every parameter is optional, so a bare call passes a null filter, a start index of 0 and
    /// isShort false.
    /// </summary>
    Task<ServiceResponse<List<PolicyTransaction>>> GetTransactionHistory(TransactionFilter filter = null, int startIndex = 0, bool isShort = false);
    Task<ServiceResponse<List<ReturnedPaymentReasonInfo>>> GetReturnedPaymentReason(List<string> policyNumbers);
    Task<ServiceResponse<BankNameList>> GetBankNameInfo(string bankroute);
    Task<ServiceResponse<VerifyBankAccountResponse>> VerifyBankAccount(VerifyBankAccountRequest verifyBankAccountRequest);
    Task<ObservableCollection<PolicyTransaction>> GetLoanTransactionsList(string policyNumber, string[] transactionTypes);
    string ConvertPaymentType(string paymentType);
    Task<ServiceResponse<string>> CheckAutoPaymentIsSkippedOnce(PaymentInfo paymentInfo);
    Task<ServiceResponse<NextDraftDateResponse>> GetNextDraftDate(PaymentInfo paymentInfo);
    Task<ServiceResponse<BankMaster>> MakePayment(PaymentInfo paymentInfo, string paymentAmount, bool isRecurringPayment);
    Task<ServiceResponse<BankMaster>> DeleteScheduledPayment(PaymentInfo paymentInfo);
    /// <summary>
    /// isNewAutoPayment must always be given, while isSkipPayment defaults to false.
    /// </summary>
    Task<ServiceResponse<BankMaster>> UpdateAutoPayment(PaymentInfo autoPaymentInfo, List<int> transactionTypes, bool isNewAutoPayment, bool isSkipPayment = false);
    /// <summary>
    /// scheduledPaymentDate is optional and defaults to null.
    /// </summary>
    BankMaster CreateBankMasterDetails(string policyNumber, string paymentAmount, BankAccountDetails bankAccountDetails, BankMaster currentbankMasterDetails, string scheduledPaymentDate = null);
    /// <summary>
    /// Takes a ServiceResponse&lt;BankMaster&gt;, the result type that MakePayment,
    /// DeleteScheduledPayment and UpdateAutoPayment return, together with a ServiceType and the
    /// account details.
    /// </summary>
    void UpdateProcessedPayment(PaymentInfo paymentInfo, ServiceType serviceType, ServiceResponse<BankMaster> serviceResult, BankAccountDetails bankAccountDetails);
}
