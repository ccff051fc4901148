/*
 * Filters a policy's transactions by an array of type names and start and end date strings.
 */
namespace PelveTra.Models
{
    public class TransactionFilter
    {
        public string PolicyNumber { get; set; }
        public string[] TransactionTypes { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
