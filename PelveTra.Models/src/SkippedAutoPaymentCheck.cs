/*
 * Skip-date reply for automatic payments. For each policy and admin system code, it lists draft
 * dates, each with a frequency as input text and as an integer, and a skipped flag kept as a
 * string.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class SkippedAutoPaymentCheck
    {
        public List<AutoPaymentItem> SkipDateResponse { get; set; }
    }

    public class AutoPaymentItem
    {
        public string PolicyNum { get; set; }
        public string AdminSysCd { get; set; }
        public List<SkipPaymentItem> SkipPayments { get; set; }
    }

    public class SkipPaymentItem
    {
        public string DraftDate { get; set; }
        public string InputFrequency { get; set; }
        public int Frequency { get; set; }
        public string IsSkipped { get; set; }
    }
}
