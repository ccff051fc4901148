/*
 * Builds the submission of allocation changes for a policy: a root request with policy and
 * election fields and three optional parts, FundTransfer, FutureAllocation and SARChanges. Both
 * fund parts reuse FundValues, a list of FundDetails holding each fund's new and old percent as
 * strings. Constructors preset the fixed codes, so callers fill in only the data fields and leave
 * unused parts null.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    // --- Root Request ---
    public class PostFundAllocationsRequest
    {
        public string PolicyNumber { get; set; }
        public string PolicyType { get; set; }
        public string CompanyCode { get; set; }
        public string OperationCode { get; set; }
        public string LastName { get; set; }
        public string CurrentFaveElection { get; set; }
        public string NewFaveElection { get; set; }
        public FundTransfer FundTransfer { get; set; }
        public FutureAllocation FutureAllocation { get; set; }
        public SARChanges SARChanges { get; set; }

        public PostFundAllocationsRequest()
        {
            // When a request is deserialized, an incoming OperationCode overrides this preset.
            OperationCode = "SUBMIT-ALLOC-CHGS";
        }
    }

    // --- Fund Transfer ---
    public class FundTransfer
    {
        public string OEChange { get; set; }
        public string DollarPercent { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public FundValues FundValues { get; set; }

        /// <summary>
        /// Each new transfer starts in PERCENT mode with its change flag set to Y, so unless a
        /// caller resets them, the FundPercent values go out labelled as percentages.
        /// </summary>
        public FundTransfer() 
        {
            OEChange = "Y";
            DollarPercent = "PERCENT";
        }
    }

    // --- Future Allocation ---
    public class FutureAllocation
    {
        public string FutureLEChange { get; set; }
        public string EffectiveDate { get; set; }
        public FundValues FundValues { get; set; }
    }

    // --- Fund Values Wrapper ---
    public class FundValues
    {
        public List<FundDetails> FundInfo { get; set; }
    }

    public class FundDetails
    {
        public string FundNumber { get; set; }
        public string FundName { get; set; }
        /// <summary>
        /// Percents are strings, for example "40" new against "25" old, so no numeric range or
        /// total is checked here.
        /// </summary>
        public string FundPercent { get; set; }
        public string OldFundPercent { get; set; }
    }

    // --- SAR Changes ---
    public class SARChanges
    {
        public string SARChange { get; set; }
        public string SARStatusChange { get; set; }
        public string RENFUNDIND { get; set; }

        /// <summary>
        /// The old values sit beside the new ones, following the OldFundPercent pattern in
        /// FundDetails.
        /// </summary>
        public string OldSARStatusChange { get; set; }
        public string OldRENFUNDIND { get; set; }
    }
}
