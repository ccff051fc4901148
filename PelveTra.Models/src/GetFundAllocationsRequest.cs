/*
 * Defines a request for a policy's fund allocations and the response it maps to. The request
 * constructor presets OperationCode, so a caller sets only the policy fields. The response nests
 * FundAllocationData, a list of per-fund entries with amount and percent totals, and a
 * DataResponse holding a return code and message text.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class GetFundAllocationsRequest
    {
        public string PolicyNumber { get; set; }
        public string PolicyType { get; set; }
        public string CompanyCode { get; set; }
        public string OperationCode { get; set; }

        public GetFundAllocationsRequest()
        {
            // Json.NET also runs this constructor when deserializing, so an incoming OperationCode
            // then overwrites this preset value.
            OperationCode = "VALIDATE-POLICY";
        }
    }

    public class GetFundAllocationsResponse
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ContractType { get; set; }
        public string ResetDate { get; set; }
        public string OriginatorCode { get; set; }
        public string SARStatus { get; set; }
        public FundAllocationData FundAllocation { get; set; }
        public DataResponse DataResponse { get; set; }
    }

    public class FundAllocationData
    {
        public List<FundAllocation> FundInfo { get; set; }
        public double TotalFundAmount { get; set; }
        public double TotalFundPercent { get; set; }
    }

    public class FundAllocation
    {
        public int FundNumber { get; set; }
        public string FundName { get; set; }
        public double FundValue { get; set; }
        public double FundAllocationPercentage { get; set; }
    }

    public class DataResponse
    {
        public string ReturnCode { get; set; }
        public string MessageArea { get; set; }
    }
}
