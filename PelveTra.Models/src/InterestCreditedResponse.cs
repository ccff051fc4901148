/*
 * Interest credited at policy level, with a per-fund breakdown held as a list of
 * FundCreditInterestInfo entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class InterestCreditedResponse
    {
        public decimal TotalInterestEarnedPolicylevel { get; set; }
        public decimal CreditInterestpercentagePolicylevel { get; set; }
        public string NextInterestCreditedDate { get; set; }

        /// <summary>
        /// The wire key stays LstCreditInterestResponse whatever the property is called, so the
        /// attribute, not the C# name, must match the service.
        /// </summary>
        [JsonProperty("LstCreditInterestResponse")]
        public List<FundCreditInterestInfo> FundCreditInterestInfoList { get; set; }
    }

    public class FundCreditInterestInfo
    {
        public int FundNumber { get; set; }
        public decimal TotalInterestEarnedFundlevel { get; set; }
        public decimal CreditInterestPercentageFundlevel { get; set; }
    }
}
