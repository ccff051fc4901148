/*
 * Carries a platform, a user name and a handle as plain strings.
 */
namespace PelveTra.Models
{
    public class DeviceRegistrationRequest
    {
        public string Platform { get; set; }
        public string UserName { get; set; }
        public string Handle { get; set; }
    }
}
