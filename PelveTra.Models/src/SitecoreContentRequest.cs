/*
 * Requests content by a single ItemId string.
 */
namespace PelveTra.Models
{
    public class SitecoreContentRequest
    {
        public string ItemId { get; set; }
    }
}
