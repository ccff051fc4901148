/*
 * Email request for a customer and policy, with an integer Type, a sender address and a message
 * body.
 */
namespace PelveTra.Models
{
    public class SendEmailRequest
    {
        public string CustomerId { get; set; }
        public string PolicyNumber { get; set; }
        public int Type { get; set; }
        public string FromMailAddress { get; set; }
        public string MailMessage { get; set; }
    }
}
