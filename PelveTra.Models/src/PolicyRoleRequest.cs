/*
 * Asks for role details for a customer, with one PolicyRoleRequestItem per policy carrying the
 * policy number, role assignment identifier and system code.
 */
using System.Collections.Generic;
using PelveTra.Models;

namespace PelveTra.Models
{
    public class PolicyRoleRequest
    {
        public string CustomerId { get; set; }
        public List<PolicyRoleRequestItem> PolicyRoleList { get; set; }
    }

    public class PolicyRoleRequestItem
    {
        public string PolicyNumber { get; set; }
        public string ContractRoleAssignmentIdentifier { get; set; }
        public string SystemCode { get; set; }
    }
}
