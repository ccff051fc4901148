/*
 * Groups the data for a loan or withdrawal request on a policy. FundRequest is a flat set of
 * owner, policy, contact and bank fields with three nested objects. LifeLoanRequest and
 * WithdrawalRequest hold the details for each kind of request, and RequestFundAlerts holds a set
 * of boolean conditions. No member here checks the fields or relates them to each other.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class FundRequest
    {
        public string Username { get; set; }
        public string PartyId { get; set; }
        public string OwnerFullName { get; set; }
        public string InsuredLastname { get; set; }
        public string InsuredFullName { get; set; }
        public string ProfileEmail { get; set; }
        public string ProfileMobilePhone { get; set; }
        public string PolicyNumber { get; set; }
        public string ProductClass { get; set; }
        public string ProductCode { get; set; }
        public string ProductLine { get; set; }
        public string SystemCode { get; set; }
        public string CompanyCode { get; set; }
        public string RequestedType { get; set; }
        public string InterestRate { get; set; }
        /// <summary>
        /// Both amounts are decimals that default to 0, so an amount that was never set cannot be
        /// told apart from a requested zero.
        /// </summary>
        public decimal RequestedLoanAmount { get; set; }
        public decimal RequestedWithdrawalAmount { get; set; }
        public string PaymentMethod { get; set; }
        public string BankID { get; set; }
        public string RoutingNumber { get; set; }
        public string BankName { get; set; }
        public string AccountNumber { get; set; }
        public string AccountType { get; set; }
        public string AccountHolderName { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string DayPhone { get; set; }
        public string NextCoiDate { get; set; }
        /// <summary>
        /// Each of these four flags defaults to false, so a request built without setting them asks
        /// for none of the named actions.
        /// </summary>
        public bool IsStpFlow { get; set; }
        public bool ShouldSendConfirmationEmail { get; set; }
        public bool ShouldAddRecordInMongoDb { get; set; }
        public bool ShouldAddCustomerTransactionRecord { get; set; }
        /// <summary>
        /// No constructor sets these nested objects, so each starts null and a reader must check
        /// for null before using it.
        /// </summary>
        public LifeLoanRequest RequestALoanLife { get; set; }
        public WithdrawalRequest RequestAWithdrawal { get; set; }
        public RequestFundAlerts RequestALoanAlerts { get; set; }
    }

    /// <summary>
    /// Holds loan details. Every field is a string, including the effective date and the riders
    /// indicator, so no format is enforced here.
    /// </summary>
    public class LifeLoanRequest
    {
        public string LoanType { get; set; }
        public string LoanTypeText { get; set; }
        public string TransactionEffectiveDate { get; set; }
        public string KeepRidersIndicator { get; set; }
        /// <summary>
        /// Starts null rather than empty.
        /// </summary>
        public List<string> StpAlertAllowedSystemCodes { get; set; }

    }
    /// <summary>
    /// Holds withdrawal details. IsTaxesWithHeld is its one boolean and defaults to false, and
    /// StpAlertAllowedSystemCodes starts null.
    /// </summary>
    public class WithdrawalRequest
    {
        public string TransactionEffectiveDate { get; set; }
        public string KeepRidersIndicator { get; set; }
        public List<string> StpAlertAllowedSystemCodes { get; set; }
        public string MaxAppRequestIndicator { get; set; }
        public string UpdateCostBasisReliabilityIndicator { get; set; }
        public bool IsTaxesWithHeld { get; set; }
    }

    /// <summary>
    /// Sixteen independent boolean conditions, each false by default. Nothing here combines them
    /// into a single outcome.
    /// </summary>
    public class RequestFundAlerts
    {
        public bool IsBankUpdatedRecently { get; set; }
        public bool IsPolicyAddressUpdatedRecently { get; set; }
        public bool IsPolicyInForce { get; set; }
        public bool IsPasswordUpdatedRecently { get; set; }
        public bool IsLoanPaymentMadeRecently { get; set; }
        public bool IsChangeBeneficiaryRequestSubmittedRecently { get; set; }
        public bool IsEmailIdChangedRecently { get; set; }
        public bool IsMobileNumberChangedRecently { get; set; }
        public bool IsLoanRequestSubmittedRecently { get; set; }
        public bool IsCsln { get; set; }
        public bool IsMecStatus { get; set; }
        public bool IsCoiMovDateForStpProcessing { get; set; }
        public bool IsCheckPayment { get; set; }
        /// <summary>
        /// This is only a stored flag. This class holds no threshold amount and compares nothing
        /// against one.
        /// </summary>
        public bool IsGreaterThanStpAmount { get; set; }
        public bool IsWithdrawalCostBasisConfimrationRequired { get; set; }
        public bool IsWithdrawalAmountGain { get; set; }
    }
}
