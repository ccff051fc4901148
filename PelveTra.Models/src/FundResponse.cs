/*
 * Result of a fund request: overall success, and whether it was processed through STP.
 */
namespace PelveTra.Models
{
    public class FundResponse
    {
        public bool IsSuccess { get; set; }
        public bool IsProcessedUsingStp { get; set; }
    }
}
