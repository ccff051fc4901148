/*
 * Holds one contact entry; Json.NET's ShouldSerialize convention leaves the id and update date out
 * of output when null.
 */
namespace PelveTra.Models;

public class ContactDetails
{
    public string? ContactId { get; set; }

    public bool ShouldSerializeContactId() => ContactId != null;

    public string? ContactType { get; set; }

    public string? ContactInfo { get; set; }

    public string? ContactUpdateDate { get; set; }

    public bool ShouldSerializeContactUpdateDate() => ContactUpdateDate != null;
}
