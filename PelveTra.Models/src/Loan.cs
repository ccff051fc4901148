/*
 * Represents a loan as Newtonsoft.Json data (codes, amounts and date strings) plus display
 * properties marked JsonIgnore, which the serializer skips in both directions. Status flags and
 * labels are worked out on each read from the single-letter LoanStatus. Formatted amounts and
 * dates go through the ToAmountFormatInModel and ToDateFormatInModel extensions, showing "-" for
 * missing values. A few JsonIgnore flags and labels are settable and filled by the caller rather
 * than derived.
 */
using Newtonsoft.Json;

namespace PelveTra.Models;

public class Loan
{
    public string LoanCode { get; set; }

    public string LoanStatus { get; set; }

    public decimal PaymentFullAmount { get; set; }

    public string LoanRate { get; set; }

    public decimal DueAmount { get; set; }

    public string NextpaymentDate { get; set; }

    public decimal OriginalAmount { get; set; }

    public string LoanDate { get; set; }

    public int LoanIntrestRate { get; set; }

    public string LoanFrequency { get; set; }

    public string LoanPayOffDate { get; set; }

    public string LoanDefaultDate { get; set; }

    /// <summary>
    /// Joins code and status with no separator, e.g. LoanCode "L1" and LoanStatus "A" give "L1A"; a
    /// null part adds nothing to the result.
    /// </summary>
    [JsonIgnore]
    public string AccessbiltyLoanStatus => LoanCode + LoanStatus;

    /// <summary>
    /// The status flags compare LoanStatus exactly and case-sensitively, so "a" or any other code
    /// leaves all three false.
    /// </summary>
    [JsonIgnore]
    public bool IsActive => LoanStatus == "A";

    [JsonIgnore]
    public bool IsDefault => LoanStatus == "D";

    [JsonIgnore]
    public bool IsPaid => LoanStatus == "P";

    [JsonIgnore]
    public bool IsPayOffAmountVisible => IsDefault || IsPaid;

    /// <summary>
    /// Maps "A", "D" and "P" to ACTIVE, DEFAULT and PAID; any other value, including null, returns
    /// an empty string.
    /// </summary>
    [JsonIgnore]
    public string LoanStatusName
    {
        get
        {
            var loanStatus = string.Empty;

            if (LoanStatus == "A")
            {
                loanStatus = "ACTIVE";
            }
            else if (LoanStatus == "D")
            {
                loanStatus = "DEFAULT";
            }
            else if (LoanStatus == "P")
            {
                loanStatus = "PAID";
            }

            return loanStatus;
        }
    }

    [JsonIgnore]
    public bool IsMakePaymentButtonVisible { get; set; }

    [JsonIgnore]
    public string PaymentDateLabel { get; set; }

    [JsonIgnore]
    public bool IsPaymentModeVisible { get; set; }

    /// <summary>
    /// A zero original amount shows "-" instead of a formatted zero.
    /// </summary>
    [JsonIgnore]
    public string OriginalAmountFormatted => OriginalAmount != decimal.Zero ? OriginalAmount.ToAmountFormatInModel() : "-";

    [JsonIgnore]
    public string DueAmountFormatted => DueAmount.ToAmountFormatInModel();

    /// <summary>
    /// Has no JsonIgnore, so unlike the other formatted amounts it is written out when the loan is
    /// serialized.
    /// </summary>
    public string PayoffAmountFormatted => PaymentFullAmount.ToAmountFormatInModel();

    [JsonIgnore]
    public bool IsLoanTakenOnVisible => IsActive || IsPaid;

    /// <summary>
    /// A null date string shows "-"; otherwise the text goes to ToDateFormatInModel with '/' as its
    /// argument.
    /// </summary>
    [JsonIgnore]
    public string NextpaymentDateFormatted => NextpaymentDate != null ? NextpaymentDate.ToDateFormatInModel('/') : "-";

    [JsonIgnore]
    public string LoanTakenDateFormatted => LoanDate != null ? LoanDate.ToDateFormatInModel('/') : "-";

    [JsonIgnore]
    public string LoanPayoffDateFormatted => LoanPayOffDate != null ? LoanPayOffDate.ToDateFormatInModel('/') : "-";

    [JsonIgnore]
    public string LoanDefaultDateFormatted => LoanDefaultDate != string.Empty ? LoanDefaultDate.ToDateFormatInModel('/') : "-";

    [JsonIgnore]
    public string PaymentType { get; set; }

    /// <summary>
    /// Accepts either a label or a numeric code, e.g. "12" and "Monthly" both give "Monthly", and
    /// "26" gives "Semi-Weekly"; unmatched values, including null, give an empty string.
    /// </summary>
    [JsonIgnore]
    public string PaymentFrequency => LoanFrequency switch
    {
        "Monthly" or "12" => "Monthly",
        "Quarterly" or "4" => "Quarterly",
        "Semi Annualy" or "2" => "Semi-Annualy",
        "Annualy" or "1" => "Annual",
        "Semi Monthly" or "24" => "Semi-Monthly",
        "Semi Weekly" or "26" => "Semi-Weekly",
        _ => string.Empty
    };
}
