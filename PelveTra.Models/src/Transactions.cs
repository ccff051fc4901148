using System.Globalization;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace PelveTra.Models;

/// <summary>
/// One transaction of a policy, as listed by the transaction history service.
/// </summary>
public class PolicyTransaction
{
    public string? PolicyNumber { get; set; }

    /// <summary>
    /// "Premium Payment", "Loan Repayment", "Returned Payment", "Withdrawal", "PENDING", ...
    /// </summary>
    public string? TransactionType { get; set; }

    public decimal TransactionAmount { get; set; }

    public string? TransactionDate { get; set; }

    /// <summary>
    /// Set by the client.
    /// </summary>
    public string? BankPaymentType { get; set; }

    /// <summary>
    /// <see cref="TransactionDate"/> as a date, for ordering; DateTime.MinValue when it does not parse.
    /// </summary>
    [JsonIgnore]
    public DateTime TransactionDateFormatted => TransactionDates.Parse(this.TransactionDate);

    /// <summary>
    /// Amount as shown in the transaction lists: "$150.00", or "($150.00)" when negative.
    /// </summary>
    [JsonIgnore]
    public string TransactionAmountBraceFormat => this.TransactionAmount.ToAmountFormatInModel(0);

    /// <summary>
    /// Negative amounts show in red, others in charcoal gray.
    /// </summary>
    [JsonIgnore]
    public Color TransactionAmountColor => Color.FromArgb(this.TransactionAmount < 0 ? "#D0021B" : "#3F403C");
}

/// <summary>
/// Body of the transaction history service (one page of the history).
/// </summary>
public class TransactionHistoryRequest
{
    public List<string>? PolicyNumbers { get; set; }

    public int Index { get; set; }

    public int PageCount { get; set; }

    /// <summary>
    /// Comma separated transaction types; null for all.
    /// </summary>
    public string? TransactionType { get; set; }

    public string? StartDate { get; set; }

    public string? EndDate { get; set; }
}

/// <summary>
/// Response of the transaction history service.
/// </summary>
public class TransactionHistoryResponse
{
    public List<PolicyTransaction>? TransactionList { get; set; }
}

/// <summary>
/// Returned payment shown as a card on the home page, built from a returned transaction and its
/// reason (<see cref="ReturnedPaymentReasonInfo"/>).
/// </summary>
public class ReturnedPaymentInfo
{
    public string? PolicyNumber { get; set; }

    public string? PolicyType { get; set; }

    public string? ReturnedAmount { get; set; }

    public string? TransactionDate { get; set; }

    public string? PaymentType { get; set; }

    /// <summary>
    /// "Premium" or "Loan", from <see cref="PaymentType"/> as for the returned payment reason.
    /// </summary>
    public string PaymentTypeLegend => new ReturnedPaymentReasonInfo { PaymentType = this.PaymentType }.PaymentTypeLegend;

    public string? ReasonCode { get; set; }

    public string? ReturnReason { get; set; }

    public string? LoanCode { get; set; }

    /// <summary>
    /// Transaction date of the returned payment reason; identifies a dismissed card.
    /// </summary>
    public string? RetunredTransDate { get; set; }

    public bool IsPaymentAllowed { get; set; }

    public DateTime TransactionDateFormatted => TransactionDates.Parse(this.TransactionDate);
}

/// <summary>
/// Reads the transaction dates the services send (yyyyMMdd, or a date text such as MM/dd/yyyy).
/// </summary>
internal static class TransactionDates
{
    internal static DateTime Parse(string? date)
    {
        if (string.IsNullOrWhiteSpace(date))
        {
            return DateTime.MinValue;
        }

        date = date.Trim();
        if (DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact))
        {
            return exact;
        }

        return DateTime.TryParse(date, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.None, out var parsed) ? parsed : DateTime.MinValue;
    }
}

#region Customer transactions history

/// <summary>
/// Requests the customer made recently (change of allocations, beneficiaries or address, loans and
/// withdrawals), used to hold back a new request of the same kind.
/// </summary>
public class CustomerTransactionsHistory
{
    public MELLELIAData? MELLELIAData { get; set; }
}

/// <summary>
/// Requests of the customer, by kind.
/// </summary>
public class MELLELIAData
{
    public List<AddressUpdateRequest>? AddressUpdateRequests { get; set; }

    public List<ChangeAllocationRequest>? ChangeAllocationRequests { get; set; }

    public List<ChangeBeneficiaryRequest>? ChangeBeneficiaryRequests { get; set; }

    public List<LoanRequestItem>? LoanRequests { get; set; }
}

/// <summary>
/// Loan or withdrawal requested on a policy.
/// </summary>
public class LoanRequestItem
{
    public string? PolicyNumber { get; set; }

    public decimal Amount { get; set; }

    public string? RequestDate { get; set; }

    /// <summary>
    /// Derived from RequestDate; blank or unparseable dates give DateTime.MinValue.
    /// </summary>
    [JsonIgnore]
    public DateTime RequestDateConverted => DateTime.TryParse(RequestDate, out var ret) ? ret : DateTime.MinValue;
}

/// <summary>
/// Address change made by a user.
/// </summary>
public class AddressUpdateRequest
{
    public string? UserId { get; set; }

    public string? UpdatedDate { get; set; }

    /// <summary>
    /// Derived from UpdatedDate; blank or unparseable dates give DateTime.MinValue.
    /// </summary>
    [JsonIgnore]
    public DateTime UpdatedDateConverted => DateTime.TryParse(UpdatedDate, out var ret) ? ret : DateTime.MinValue;
}

#endregion
