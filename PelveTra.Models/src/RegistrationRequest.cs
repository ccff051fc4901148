/*
 * Registration payload. Policy number, party identifier, username, password and security profile
 * are dropped from the JSON when blank or null. The trust flag, SSN, birth year, email and mobile
 * number have no such check and are written regardless.
 */
using Newtonsoft.Json;

namespace PelveTra.Models
{
    public class RegistrationRequest
    {
        [JsonProperty("isTrustRegistration")]
        public bool IsTrustRegistration { get; set; }
        public string SSN { get; set; }
        public string BirthYear { get; set; }
        public string Email { get; set; }
        public string MobileNo { get; set; }
        public string PolicyNo { get; set; }
        public bool ShouldSerializePolicyNo() => !string.IsNullOrWhiteSpace(PolicyNo);
        public string PartyIdentifier { get; set; }
        public bool ShouldSerializePartyIdentifier() => !string.IsNullOrWhiteSpace(PartyIdentifier);
        public string Username { get; set; }
        public bool ShouldSerializeUsername() => !string.IsNullOrWhiteSpace(Username);
        public string Password { get; set; }
        public bool ShouldSerializePassword() => !string.IsNullOrWhiteSpace(Password);
        public ProfileUpdateRequest CustomerSecurityProfile { get; set; }
        /// <summary>
        /// When present, the nested ProfileUpdateRequest applies its own blank-field rules during
        /// serialization.
        /// </summary>
        public bool ShouldSerializeCustomerSecurityProfile() => CustomerSecurityProfile != null;

        /// <summary>
        /// This property is kept out of the JSON, so it only records on this object whether MFA has
        /// passed.
        /// </summary>
        [JsonIgnore]
        public bool HasPassedMfa { get; set; }
    }
}
