/*
 * Holds one customer address split into lines, city, state and ZIP parts, plus a prebuilt full
 * address.
 */
namespace PelveTra.Models;
public class CustomerAddress
{
    public string? AddressType { get; set; }

    public string? AddressLine1 { get; set; }

    public string? AddressLine2 { get; set; }

    public string? AddressLine3 { get; set; }

    public string? AddressLine4 { get; set; }

    public string? City { get; set; }

    public string? State { get; set; }

    public string? ZipCode { get; set; }

    public string? ZipPlus4Code { get; set; }

    public string? Country { get; set; }

    public string? FullAddress { get; set; }

    public string? AddressUpdateDate { get; set; }

    /// <summary>
    /// Under Json.NET's ShouldSerialize convention, a null update date is omitted from output.
    /// </summary>
    public bool ShouldSerializeAddressUpdateDate() => AddressUpdateDate != null;
}
