/*
 * Error reply shape holding a code, two message texts and a boolean status.
 */
namespace PelveTra.Models
{
    public class ErrorResponse
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string Message { get; set; }
        public bool Status { get; set; }
    }
}
