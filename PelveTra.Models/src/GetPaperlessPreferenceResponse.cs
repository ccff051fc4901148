/*
 * Reply holding a paperless flag and an error message text.
 */
namespace PelveTra.Models
{
    public class GetPaperlessPreferenceResponse
    {
        public bool PaperLess { get; set; }
        public string ErrorMessage { get; set; }
    }
}
