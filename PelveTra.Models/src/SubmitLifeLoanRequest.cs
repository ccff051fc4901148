/*
 * Loan submission payload in which every field, including the amount and effective date, is a
 * string, so no numeric or date format is enforced here. For example, LoanAmount "1500.00" passes
 * through as text. The ACH account fields and check handling fields sit side by side, and nothing
 * here chooses between them.
 */
namespace PelveTra.Models
{
    public class SubmitLifeLoanRequest
    {
        public string PolicyNumber { get; set; }
        public string TransactionEffectiveDate { get; set; }
        public string LoanAmount { get; set; }
        public string MemoCode { get; set; }
        public string DisbursementIndicator { get; set; }
        public string KeepRidersIndicator { get; set; }
        public string CashType { get; set; }
        public string ApplType { get; set; }
        public string AchAccountType { get; set; }
        public string AchRoutingNumber { get; set; }
        public string AchAccountNumber { get; set; }
        public string CheckSpecialHandling { get; set; }
        public string CheckStubIndicator { get; set; }
        public string AlternateAddressIndicator { get; set; }
        public string Override { get; set; }
        public string LoanType { get; set; }
    }
}
