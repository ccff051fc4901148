/*
 * Partial profile update payload. Most string fields have a Json.NET ShouldSerialize method, so a
 * blank value is left out of the JSON rather than sent empty. TermsAcceptedFlag,
 * ConsentToDoBusinessFlag, States and UseMarketingOptOutFlagrname have no such method and are
 * written even when null under default serializer settings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelveTra.Models
{
    public class ProfileUpdateRequest
    {
        public string UserProfileId { get; set; }
        public bool ShouldSerializeUserProfileId() => !string.IsNullOrWhiteSpace(UserProfileId);
        public string PartyId { get; set; }
        public bool ShouldSerializePartyId() => !string.IsNullOrWhiteSpace(PartyId);

        /// <summary>
        /// These five fields use lower camel-case wire names; the other fields keep their C# names.
        /// </summary>
        [JsonProperty("securityQuestion1")]
        public string SecurityQuestion1 { get; set; }
        public bool ShouldSerializeSecurityQuestion1() => !string.IsNullOrWhiteSpace(SecurityQuestion1);
        [JsonProperty("securityQuestion2")]
        public string SecurityQuestion2 { get; set; }
        public bool ShouldSerializeSecurityQuestion2() => !string.IsNullOrWhiteSpace(SecurityQuestion2);
        [JsonProperty("securityAnswer1")]
        public string SecurityAnswer1 { get; set; }
        public bool ShouldSerializeSecurityAnswer1() => !string.IsNullOrWhiteSpace(SecurityAnswer1);
        [JsonProperty("securityAnswer2")]
        public string SecurityAnswer2 { get; set; }
        public bool ShouldSerializeSecurityAnswer2() => !string.IsNullOrWhiteSpace(SecurityAnswer2);
        [JsonProperty("onbaseFlag")]
        public string OnbaseFlag { get; set; }
        public bool ShouldSerializeOnbaseFlag() => !string.IsNullOrWhiteSpace(OnbaseFlag);
        
        public string MarketingOptOutFlag { get; set; }
        public bool ShouldSerializeMarketingOptOutFlag() => !string.IsNullOrWhiteSpace(MarketingOptOutFlag);

        /// <summary>
        /// The flag has no ShouldSerialize method but its version does, so the flag is sent even
        /// when blank. For example, flag "Y" with an empty version sends only the flag.
        /// </summary>
        public string TermsAcceptedFlag { get; set; }
        public string TermsAcceptedVersion { get; set; }
        public bool ShouldSerializeTermsAcceptedVersion() => !string.IsNullOrWhiteSpace(TermsAcceptedVersion);

        public string ConsentToDoBusinessFlag { get; set; }
        public string ConsentToDoBusinessVersion { get; set; }
        public bool ShouldSerializeConsentToDoBusinessVersion() => !string.IsNullOrWhiteSpace(ConsentToDoBusinessVersion);
        public string Type { get; set; }
        public bool ShouldSerializeType() => !string.IsNullOrWhiteSpace(Type);
        public List<string> States { get; set; }
        public string UseMarketingOptOutFlagrname { get; set; }
    }
}
