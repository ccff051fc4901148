/*
 * Declares asynchronous customer-profile operations: reading details, roles, contacts,
 * notification and paperless settings, feeds and TPA data, and updating address, contact, consent
 * and preferences. Every member returns a Task of ServiceResponse.
 */
using PelveTra.Models;

namespace PelveTra.Business
{
    public interface ICustomerManager : IBaseManager
    {
        /// <summary>
        /// partyId defaults to null, so callers may request details without naming a party.
        /// </summary>
        Task<ServiceResponse<CustomerDetails>> GetCustomerDetails(string partyId = null);

        Task<ServiceResponse<PolicyRoleResponse>> GetPolicyRoleDetails();

        Task<ServiceResponse<string>> UpdateConsentAndTermsFlags(string addressState);

        Task<ServiceResponse<List<Notifications>>> GetNotificationsSettings();

        Task<ServiceResponse<string>> UpdateNotificationSettings(List<Notifications> notificationsList);

        Task<ServiceResponse<string>> UpdateCustomerAddress(UpdateAddressRequest updateAddressRequest);

        Task<ServiceResponse<string>> UpdateCustomerContact(UpdateContactRequest updateContactRequest);
        
        Task<ServiceResponse<CustomerContactsResponse>> GetContactDetails();

        Task<ServiceResponse<bool>> GetContactConfirmationStatus();

        Task<ServiceResponse<bool>> ConfirmContactDetails();

        Task <ServiceResponse<FeedItem>> GetRSSFeeds();

        Task<ServiceResponse<TPAServiceResponse>> GetTPADetails();

        Task<ServiceResponse<string>> SendEmail(SendEmailRequest sendEmailRequest);

        Task<ServiceResponse<GetPaperlessPreferenceResponse>> GetPaperlessPreference();

        /// <summary>
        /// Takes the new choice as a bare bool and returns ServiceResponse&lt;bool&gt;, unlike the
        /// other Update members, which return string responses.
        /// </summary>
        Task<ServiceResponse<bool>> UpdatePaperlessPreference(bool paperlessOption);
    }
}
