/*
 * Identifies one policy by its number and system code.
 */
namespace PelveTra.Models
{
    public class PolicyDocumentInput
    {
        public string PolicyNumber { get; set; }
        public string SystemCode { get; set; }
    }
}
