/*
 * Batches draft-date lookups: EftRequest carries one item per policy with its system code, current
 * draft date and payment type.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class NextDraftDateRequest
    {
        public List<DraftDateRequestItem> EftRequest { get; set; }
    }

    public class DraftDateRequestItem
    {
        public string PolNumber { get; set; }
        public string SysCode { get; set; }
        public string CurrentDraftDate { get; set; }
        public string PaymentType { get; set; }
    }
}
