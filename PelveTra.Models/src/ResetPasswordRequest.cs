/*
 * Password reset payload holding username, email, new password, verification code and user type,
 * all as strings.
 */
namespace PelveTra.Models
{
    public class ResetPasswordRequest
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string VerificationCode { get; set; }
        public string UserType { get; set; }
    }
}
