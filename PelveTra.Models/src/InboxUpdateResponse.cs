/*
 * Update result holding a record count as text and a status flag.
 */
namespace PelveTra.Models
{
    public class InboxUpdateResponse
    {
        public string InboxRecordCount { get; set; }
        public bool Status { get; set; }
    }
}
