/*
 * Role details returned as PolicyRole entries. Each entry carries the role assignment identifier,
 * a business validation flag as text, lists of owner and insured parties, and the beneficiaries.
 */
using System.Collections.Generic;
using PelveTra.Models;

namespace PelveTra.Models
{
    public class PolicyRoleResponse
    {
        public List<PolicyRole> Policies { get; set; }
    }

    public class PolicyRole
    {
        public string PolicyNumber { get; set; }
        public string ContractRoleAssignmentIdentifier { get; set; }
        public string BusinessValidationFlag { get; set; }
        public List<Party> Owners { get; set; }
        public List<Party> Insured { get; set; }
        public List<Beneficiary> BeneficiaryDetails { get; set; }
    }
}
