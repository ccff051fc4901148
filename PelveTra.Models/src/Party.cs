/*
 * Holds a party's identity, tax, address and contact data. It can be created empty or built from a
 * Customer by copying the matching properties.
 */
using System.Collections.Generic;

namespace PelveTra.Models;

public class Party
{
    public Party()
    { 
    }

    /// <summary>
    /// Requires a non-null customer. ContractRoleAssignmentIdentifier is not copied and stays null.
    /// Contacts and Addresses receive whatever the customer's properties return; they are not
    /// rebuilt here.
    /// </summary>
    public Party(Customer customer)
    {
        PartyId = customer.PartyId;
        PartyType = customer.PartyType;
        FirstName = customer.FirstName;
        MiddleName = customer.MiddleName;
        FullName = customer.FullName;
        LastName = customer.LastName;
        SSN = customer.SSN;
        DateOfBirth = customer.DateOfBirth;
        TaxId = customer.TaxId;
        Contacts = customer.Contacts;
        Addresses = customer.Addresses;
    }

    public string PartyId { get; set; }
    public string PartyType { get; set; }
    public string ContractRoleAssignmentIdentifier { get; set; }
    public string FirstName { get; set; }
    public string MiddleName { get; set; }
    public string LastName { get; set; }
    public string FullName { get; set; }
    public string SSN { get; set; }
    public string DateOfBirth { get; set; }
    public string TaxId { get; set; }
    public List<CustomerAddress> Addresses { get; set; }
    public List<ContactDetails> Contacts { get; set; }
}
