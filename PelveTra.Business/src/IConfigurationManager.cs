/*
 * Declares the contract for a manager that reads and writes keyed configuration items and stores
 * login, returned-payment, notification, policy and document records locally. It also fetches
 * app-wide settings such as maintenance alerts, version checks, allowed countries and
 * configuration objects through Task-returning members, while the storage members are synchronous
 * and return int or bool results. It extends IBaseManager.
 */
using PelveTra.Models;

namespace PelveTra.Business
{
    public interface IConfigurationManager : IBaseManager
    {
        string GetConfigurationItemValue(string key);

        void SaveConfigurationItem(string key, string value);

        int SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType updateType);

        int ResetWelcomeSetUpDetails();

        /// <summary>
        /// When value is omitted, true is passed.
        /// </summary>
        bool CheckDBLoginInfoValue(CustomerLoginRepositoryUpdateType updateType, bool value = true);

        int SaveReturnedPaymentInfo(ReturnedPaymentInfo item);

        List<DismissedReturnedPaymentInfo> GetDismissedReturnedPaymentCardsList();

        bool ShouldDisplayFeedbackCard();

        void SaveNotificationDeviceToken(string token);

        Task<string> RegisterDeviceForPushNotification();

        Task RespondToDeepLink(string deepLink);

        int SaveNBPolicyInfo(string policyNumber);

        bool HasAgentPopupShownForNBPolicy(string policyNumber);

        int SavePolicyDocuments(List<Document> docs);

        PolicyDocumentsInfo GetDocumentInfoByID(string documentId);

        int UpdateDocumentAsRead(string documentId);

        bool HasPolicyDocumentViewed(string documentId);

        int RemoveOldPolicyDocumentsInfo();

        Task<bool> IsNewVersionAvailable();

        Task<string> GetAppMaintenanceAlert();

        Task<List<string>> GetSelfServiceAllowedCountries();

        Task<bool> IsUserActivityTrackingEnabled();

        Task<Dictionary<string, string>> GetInboxMessageTemplate(int eventId);

        Task<string> GetProductContent(string productClass);

        Task<RequestFundConfiguration> GetFundConfiguration();

        /// <summary>
        /// Callers that omit reload pass false.
        /// </summary>
        Task<CustomerAppMasterConfiguration> GetCustomerAppMasterConfiguration(bool reload = false);

        Task<CustomerAppMobileConfiguration> GetCustomerAppMobileConfiguration();

        /// <summary>
        /// A bare call passes clearLoginInfo as true and isAccountDeleted as false, so the
        /// account-deletion case must set the second flag explicitly.
        /// </summary>
        void ClearLoginData(bool clearLoginInfo = true, bool isAccountDeleted = false);
    }
}
