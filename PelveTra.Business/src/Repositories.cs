using PelveTra.Models;

namespace PelveTra.DataAccess
{
    /// <summary>
    /// Settings kept on the device, by key.
    /// </summary>
    public interface IConfigurationRepository : IBaseRepository<Configuration>
    {
        /// <summary>
        /// Gets the setting with the key; null when there is none.
        /// </summary>
        Configuration GetConfigurationItemByKey(string key);

        /// <summary>
        /// Deletes the setting with the key.
        /// </summary>
        /// <returns>rows deleted</returns>
        int DeleteConfigurationItemByKey(string key);
    }

    /// <summary>
    /// What the device remembers of each customer who signed in on it.
    /// </summary>
    public interface ICustomerLoginRepository : IBaseRepository<CustomerLogin>
    {
        /// <summary>
        /// Gets the row of the customer; null when there is none.
        /// </summary>
        CustomerLogin GetCustomerLoginDetails(string customerId);

        /// <summary>
        /// Marks the device as not registered for every other customer.
        /// </summary>
        /// <returns>rows changed</returns>
        int ResetOtherCustomersDeviceRegistration(string customerId);
    }

    /// <summary>
    /// New business policies whose agent popup was shown.
    /// </summary>
    public interface INBPolicyInfoRepository : IBaseRepository<NBPolicyInfo>
    {
        /// <summary>
        /// Gets the row of the customer's policy; null when there is none.
        /// </summary>
        NBPolicyInfo GetNBPolicyInfo(string customerId, string policyNumber);
    }

    /// <summary>
    /// Policy documents known to each customer.
    /// </summary>
    public interface IPolicyDocumentsInfoRepository : IBaseRepository<PolicyDocumentsInfo>
    {
        /// <summary>
        /// Deletes the customer's documents stored more than 90 days ago.
        /// </summary>
        /// <returns>rows deleted</returns>
        int RemoveOldPolicyDocuments(string customerId);
    }

    /// <summary>
    /// Inbox messages kept on the device (registered by the app; nothing reads it yet).
    /// </summary>
    public interface IInboxRepository
    {
    }

    public class ConfigurationRepository : BaseRepository<Configuration>, IConfigurationRepository
    {
        public Configuration GetConfigurationItemByKey(string key)
        {
            return Database.Table<Configuration>().FirstOrDefault(item => item.Key == key);
        }

        public int DeleteConfigurationItemByKey(string key)
        {
            return Database.Table<Configuration>().Delete(item => item.Key == key);
        }
    }

    public class CustomerLoginRepository : BaseRepository<CustomerLogin>, ICustomerLoginRepository
    {
        public CustomerLogin GetCustomerLoginDetails(string customerId)
        {
            return Database.Table<CustomerLogin>().FirstOrDefault(item => item.CustomerId == customerId);
        }

        public int ResetOtherCustomersDeviceRegistration(string customerId)
        {
            var database = Database;
            lock (LocalDatabase.Locker)
            {
                var others = database.Table<CustomerLogin>()
                    .Where(item => item.CustomerId != customerId && item.HasDeviceRegistered)
                    .ToList();
                others.ForEach(item => item.HasDeviceRegistered = false);
                return database.UpdateAll(others);
            }
        }
    }

    public class NBPolicyInfoRepository : BaseRepository<NBPolicyInfo>, INBPolicyInfoRepository
    {
        public NBPolicyInfo GetNBPolicyInfo(string customerId, string policyNumber)
        {
            return Database.Table<NBPolicyInfo>().FirstOrDefault(item => item.CustomerId == customerId && item.PolicyNumber == policyNumber);
        }
    }

    public class PolicyDocumentsInfoRepository : BaseRepository<PolicyDocumentsInfo>, IPolicyDocumentsInfoRepository
    {
        private const int DAYS_KEPT = 90;

        public int RemoveOldPolicyDocuments(string customerId)
        {
            var cutOff = DateTime.Now.Date.AddDays(-DAYS_KEPT);
            return Database.Table<PolicyDocumentsInfo>().Delete(item => item.CustomerId == customerId && item.DocumentDate < cutOff);
        }
    }

    public class InboxRepository : IInboxRepository
    {
    }
}
