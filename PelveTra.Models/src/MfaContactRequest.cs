/*
 * Holds a user id and a user type, and leaves UserType out of the JSON when it is blank.
 */
namespace PelveTra.Models
{
    public class MfaContactRequest
    {
        public string Uid { get; set; }
        public string UserType { get; set; }
        public bool ShouldSerializeUserType() => !string.IsNullOrWhiteSpace(UserType);
    }
}
