/*
 * Asks for the interest credited on a policy between start and end dates given as strings.
 */
namespace PelveTra.Models
{
    public class InterestCreditedRequest
    {
        public string PolicyNumber { get; set; }
        public string SystemCode { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
