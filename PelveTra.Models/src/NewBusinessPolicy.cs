/*
 * Pairs a policy number with its product class as plain data.
 */
namespace PelveTra.Models;

public class NewBusinessPolicy
{
    public string PolicyNumber { get; set; }
    public string ProductClass { get; set; }
}
