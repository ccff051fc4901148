/*
 * Describes a returned payment and derives a Premium or Loan legend from its payment type code.
 */
using System;

namespace PelveTra.Models
{
    public class ReturnedPaymentReasonInfo
    {
        public string ReferenceId { get; set; }
        public string PolicyNumber { get; set; }
        public string PaymentAmount { get; set; }
        public string SplitAmount { get; set; }
        public string PaymentType { get; set; }

        public string PaymentTypeLegend
        {
            get
            {
                // A null or blank type returns an empty string before Trim is reached.
                if (string.IsNullOrWhiteSpace(PaymentType))
                    return String.Empty;

                // The trimmed match is case-sensitive: " RGLN " gives Loan, but "rgln" falls
                // through to the default.
                switch (PaymentType.Trim())
                {
                    case "RGP":
                    case "OTP":
                    case "CUP":
                    case "DIP":
                    case "PPD":
                    case "PPP":
                    case "DPP":
                    case "PND":
                        return "Premium";
                    case "PLI":
                    case "PLR":
                    case "RGLN":
                    case "OTLN":
                    case "LRCU":
                        return "Loan";
                    // Unknown codes give an empty legend, the same as a blank type.
                    default:
                        return "";
                }
            }

            // The setter discards its value, so deserializing a PaymentTypeLegend key leaves the
            // computed legend unchanged.
            set
            {

            }
        }

        public string LoanCode { get; set; }
        public string ReturnCode { get; set; }
        public string AddendaInfo { get; set; }
        public string TransDate { get; set; }
        public string CoDescDate { get; set; }
        public string ActualDueDate { get; set; }
    }
}
