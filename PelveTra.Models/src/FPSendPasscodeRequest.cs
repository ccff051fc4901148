/*
 * Passcode send request in which Email and UserType follow Json.NET's ShouldSerialize convention,
 * so each is left out of the JSON when null, empty or whitespace.
 */
namespace PelveTra.Models
{
    public class FPSendPasscodeRequest
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public bool ShouldSerializeEmail() => !string.IsNullOrWhiteSpace(Email);
        public string UserType { get; set; }
        public bool ShouldSerializeUserType() => !string.IsNullOrWhiteSpace(UserType);
        public OTPUserContacts DeliverTo { get; set; }
    }
}
