/*
 * Document request for a user, with PoliciesRequest listing each policy as a number and system
 * code pair.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class PolicyDocumentRequest
    {
        public string UserId { get; set; }
        public List<PolicyRequest> PoliciesRequest { get; set; }
    }

    public class PolicyRequest
    {
        public string PolicyNumber { get; set; }
        public string SystemCode { get; set; }
    }
}
