/*
 * Reply to a draft-date batch: SkipResponse lists a skip draft date string for each policy and
 * system code.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class NextDraftDateResponse
    {
        public List<DraftDateResponseItem> SkipResponse { get; set; }
    }

    public class DraftDateResponseItem
    {
        public string PolicyNumber { get; set; }
        public string SystemCode { get; set; }
        public string SkipDraftDate { get; set; }
    }
}
