/*
 * Plain string request holding last name, email, captcha and user type, with no logic.
 */
namespace PelveTra.Models
{
    public class ForgotUsernameRequest
    {
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Captcha { get; set; }
        public string UserType { get; set; }
    }
}
