/*
 * Passcode start payload with snake_case JSON keys. Email and phone_number are each omitted when
 * blank, so a request carries only the contact that is set.
 */
using Newtonsoft.Json;

namespace PelveTra.Models
{
    public class SendPasscodeRequest
    {
        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
        public bool ShouldSerializeEmail() => !string.IsNullOrWhiteSpace(Email);

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
        public bool ShouldSerializePhoneNumber() => !string.IsNullOrWhiteSpace(PhoneNumber);

        [JsonProperty("send")]
        public string Send { get; set; }
        /// <summary>
        /// UserType has no JsonProperty, so its key keeps the C# name, and the key is omitted when
        /// the value is blank.
        /// </summary>
        public string UserType { get; set; }
        public bool ShouldSerializeUserType() => !string.IsNullOrWhiteSpace(UserType);
    }
}
