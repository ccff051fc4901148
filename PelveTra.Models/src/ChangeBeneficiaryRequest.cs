using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelveTra.Models
{
    /// <summary>
    /// A beneficiary change of one policy: sent by the submit, and kept in the customer's request
    /// history (MELLELIAData.ChangeBeneficiaryRequests) with its date and confirmation number.
    /// </summary>
    public class ChangeBeneficiaryRequest
    {
        public string PolicyNumber { get; set; }
        public string RequestDate { get; set; }
        public string SystemCode { get; set; }

        /// <summary>
        /// The policy's beneficiaries after the change, primary and contingent, each type's
        /// shares totalling 100.
        /// </summary>
        public List<Beneficiary> Beneficiaries { get; set; }

        /// <summary>
        /// The owner who authorizes the change, and the date of that signature.
        /// </summary>
        public string AuthorizingSignatureName { get; set; }
        public string AuthorizingSignatureDate { get; set; }
        public string Email { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }

        /// <summary>
        /// Given by the service when it takes the request.
        /// </summary>
        public string ConfirmationNumber { get; set; }

        /// <summary>
        /// Derived from RequestDate on read only; JsonIgnore keeps it out of the payload in both
        /// directions.
        /// </summary>
        [JsonIgnore]
        public DateTime RequestDateConverted
        {
            get
            {
                // Blank or unparseable dates both come back as DateTime.MinValue, so callers
                // cannot tell a missing date from a bad one.
                if (string.IsNullOrWhiteSpace(RequestDate))
                    return DateTime.MinValue;

                if (DateTime.TryParse(RequestDate, out var ret))
                    return ret;

                return DateTime.MinValue;
            }
        }
    }
}
