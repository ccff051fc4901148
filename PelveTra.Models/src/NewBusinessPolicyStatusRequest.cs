/*
 * Carries a policy number and system code as plain request fields.
 */
namespace PelveTra.Models;

public class NewBusinessPolicyStatusRequest
{
    public string PolicyNumber { get; set; }
    public string SystemCode { get; set; }
}
