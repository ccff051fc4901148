/*
 * Wraps a list of customers under one property.
 */
namespace PelveTra.Models;

public class CustomerDetails
{
    public List<Customer>? CustomersDetailsList { get; set; }
}
