/*
 * Registration lookup result: party and policy identifiers, with flags for whether the email and
 * mobile number matched.
 */
namespace PelveTra.Models
{
    public class RegistrationDataResponse
    {
        public string PartyIdentifier { get; set; }
        public string PolicyNumber { get; set; }
        public bool IsEmailMatch { get; set; }
        public bool IsMobileNoMatch { get; set; }
    }
}
