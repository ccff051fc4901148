/*
 * Models OTP delivery contacts: each OTPContact holds an id, type, contact value and hashed form,
 * and OTPUserContacts groups them in its DeliveryMethod list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelveTra.Models;

public class OTPContact
{
    public string Id { get; set; }
    public string Type { get; set; }
    public string Contact { get; set; }
    public string HashedContact { get; set; }
}

public class OTPUserContacts
{
    public int IsSelected { get; set; }
    public List<OTPContact> DeliveryMethod { get; set; } //Corresponding Emails and Phonenumbers
}
