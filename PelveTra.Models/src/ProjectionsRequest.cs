/*
 * Projection inputs for a policy. RetirementAge travels under the JSON key Retirementage, and
 * MonthlyIncome is a decimal that defaults to 0.
 */
using Newtonsoft.Json;

namespace PelveTra.Models
{
    public class ProjectionsRequest
    {
        public string PolicyNumber { get; set; }
        public string CompanyCode { get; set; }
        public decimal MonthlyIncome { get; set; }

        [JsonProperty("Retirementage")]
        public int RetirementAge { get; set; }

        public string PolicyIssueDate { get; set; }
        public string RBPlanCode { get; set; }
        public string PolicyIssueState { get; set; }
    }
}
