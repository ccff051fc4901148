/*
 * Holds a policy number and a request date kept as text, plus a parsed date that is recomputed on
 * every read.
 */
using System;
using Newtonsoft.Json;

namespace PelveTra.Models
{
    public class ChangeAllocationRequest
    {
        public string PolicyNumber { get; set; }
        public string RequestDate { get; set; }

        /// <summary>
        /// Json.NET skips this property, so only the text date is serialized. Blank or unparseable
        /// text yields DateTime.MinValue; for example "abc" gives MinValue.
        /// </summary>
        [JsonIgnore]
        public DateTime RequestDateConverted
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RequestDate))
                    return DateTime.MinValue;

                if (DateTime.TryParse(RequestDate, out var ret))
                    return ret;

                return DateTime.MinValue;
            }
        }
    }
}
