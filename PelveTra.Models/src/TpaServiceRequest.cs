/*
 * Requests third-party administrator details for a list of policy numbers. The response returns a
 * list of TPAServiceResponseArray entries with contact and employer fields.
 */
using System.Collections.Generic;

namespace PelveTra.Models
{
    public class TPAServiceRequest
    {
        public List<string> PolicyNumbers { get; set; }

        public TPAServiceRequest()
        {
            // The list starts empty rather than null, so callers can Add policy numbers without
            // creating it first.
            PolicyNumbers = new List<string>();
        }
    }

    public class TPAServiceResponseArray
    {
        public string TpaPolicynumber { get; set; }
        public string TpaUrl { get; set; }
        public string TpaPhoneNumber { get; set; }
        public string TpaEmail { get; set; }
        public string TpaName { get; set; }
        public string TpaEmployerId { get; set; }
        public string TpaEmployerName { get; set; }
    }

    public class TPAServiceResponse
    {
        public List<TPAServiceResponseArray> TPAResponseArray { get; set; }
    }
}
