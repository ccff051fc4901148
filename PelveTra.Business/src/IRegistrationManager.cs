/*
 * Declares the registration steps: validating an email, registration data and a username, then
 * registering the customer.
 */
using PelveTra.Models;

namespace PelveTra.Business;
public interface IRegistrationManager : IBaseManager, IDisposable
{
    Task<ServiceResponse<string>> ValidateEmail(string email);
    /// <summary>
    /// hasPolicyNumber defaults to true.
    /// </summary>
    Task<ServiceResponse<RegistrationDataResponse>> ValidateRegistrationData(RegistrationRequest dataValidationRequest, bool hasPolicyNumber = true);
    /// <summary>
    /// userType defaults to "customer".
    /// </summary>
    Task<ServiceResponse<string>> ValidateUsername(string username, string userType = "customer");
    Task<ServiceResponse<string>> RegisterCustomer(RegistrationRequest registrationRequest);
}
