/*
 * Carries one customer's profile for Json.NET, with nested addresses, contacts, policies, bank
 * details and agent cards; two properties are bound to differently named JSON keys.
 */
using Newtonsoft.Json;

namespace PelveTra.Models;

public class Customer
{
    public string? AddressState { get; set; }

    public string? UserProfileId { get; set; }

    public string? PartyId { get; set; }

    public string? PartyType { get; set; }

    /// <summary>
    /// Ignores case and surrounding spaces, so " person " yields true; a null party type compares
    /// null to "PERSON", giving false.
    /// </summary>
    public bool IsIndividualCustomer => this.PartyType?.Trim().ToUpper() == "PERSON";

    public string? FullName { get; set; }

    public string? FirstName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public string? PreferredName { get; set; }

    public string? SSN { get; set; }
    
    public string? DateOfBirth { get; set; }

    public string? ShowStateConsentToDoBusinessFlag { get; set; }

    public string? ShowStateTermsAcceptedFlag { get; set; }

    /// <summary>
    /// Read from and written to the JSON key TAX_ID.
    /// </summary>
    [JsonProperty("TAX_ID")]
    public string? TaxId { get; set; }

    public int InboxRecordCount { get; set;}
    
    public bool IsContactNotConfirmed { get; set; }

    public List<CustomerAddress>? Addresses { get; set; }

    public List<ContactDetails>? Contacts { get; set; }

    /// <summary>
    /// Bound to the JSON key Policies.
    /// </summary>
    [JsonProperty("Policies")]
    public List<Policy>? PolicyList { get; set; }

    public BankMaster? BankMasterDetails { get; set; }

    public List<TPAServiceResponseArray>? TPAAgentCardList { get; set; }
}
