using PelveTra.Models;

namespace PelveTra.Business
{
    /// <summary>
    /// Process-wide session state and caches of the signed-in customer, shared by every manager,
    /// view model and view. ConfigurationManager.ClearLoginData resets them at logout.
    /// </summary>
    public sealed class BusinessFacade
    {
        #region Singleton

        private static readonly Lazy<BusinessFacade> instance = new(() => new BusinessFacade());

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static BusinessFacade Instance => instance.Value;

        private BusinessFacade()
        {
        }

        #endregion

        #region Session

        /// <summary>
        /// Gets or sets the user name of the signed-in customer.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the token of the signed-in customer; null when nobody is signed in.
        /// </summary>
        public AuthToken AuthenticationToken { get; set; }

        /// <summary>
        /// Gets or sets the session id sent with the correspondence documents request.
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// Gets or sets the accounts (profiles) the signed-in user may choose from.
        /// </summary>
        public List<UserAccount> UserAccountList { get; set; }

        /// <summary>
        /// Gets or sets the contacts a one-time passcode can be sent to.
        /// </summary>
        public OTPUserContacts MfaUserContacts { get; set; }

        /// <summary>
        /// Gets or sets the profile contacts collected at login.
        /// </summary>
        public object ProfileContacts { get; set; }

        /// <summary>
        /// Gets or sets the last password reset, as DateTime.ToString() text.
        /// </summary>
        public string LastPasswordReset { get; set; }

        /// <summary>
        /// Gets or sets the country the login came from.
        /// </summary>
        public string LoginCountry { get; set; }

        /// <summary>
        /// Gets or sets whether the login came from a self-service allowed country.
        /// </summary>
        public bool IsLoginInsideAllowedCountries { get; set; }

        /// <summary>
        /// Gets or sets whether this is the first Home visit after a login.
        /// </summary>
        public bool IsNewUserLogin { get; set; }

        /// <summary>
        /// Gets or sets whether the login page was reached by logging out.
        /// </summary>
        public bool IsNavigationFromLogout { get; set; }

        /// <summary>
        /// Gets or sets when the app last went to sleep.
        /// </summary>
        public DateTime SleepTime { get; set; }

        /// <summary>
        /// Gets or sets a deep link kept until the user is signed in.
        /// </summary>
        public string DeepLink { get; set; }

        /// <summary>
        /// Gets whether it is past 4 PM today, after which a payment due today is no longer taken
        /// for today.
        /// </summary>
        public bool IsPastFourPMToday => DateTime.Now.Hour >= 16;

        /// <summary>
        /// Gets or sets whether the version check found a mandatory upgrade.
        /// </summary>
        public bool IsAppUpdateMandatory { get; set; }

        #endregion

        #region Tasks

        /// <summary>
        /// Gets or sets the task loading the current customer.
        /// </summary>
        public Task CustomerTask { get; set; }

        /// <summary>
        /// Gets or sets the background tasks keyed by policy number, "ReturnedPayments" and "PolicyRole".
        /// </summary>
        public Dictionary<string, Task> PolicyTasks { get; set; }

        /// <summary>
        /// Gets or sets the cancellation source of the policy tasks.
        /// </summary>
        public CancellationTokenSource PolicyTaskCancellationTokenSource { get; set; }

        #endregion

        #region Caches

        /// <summary>
        /// Gets or sets the signed-in customer with the policies.
        /// </summary>
        public Customer CurrentCustomer { get; set; }

        /// <summary>
        /// Gets or sets the master configuration.
        /// </summary>
        public CustomerAppMasterConfiguration CustomerAppMasterConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the mobile configuration (version, consent, maintenance).
        /// </summary>
        public CustomerAppMobileConfiguration CustomerAppMobileConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the customer's request history (loans, allocations, beneficiaries, addresses).
        /// </summary>
        public CustomerTransactionsHistory CustomerTransactionsHistory { get; set; }

        /// <summary>
        /// Gets or sets the payment cards.
        /// </summary>
        public List<PaymentInfo> PaymentInfoList { get; set; }

        /// <summary>
        /// Gets or sets the scheduled payment cards.
        /// </summary>
        public List<PaymentInfo> ScheduledPaymentInfoList { get; set; }

        /// <summary>
        /// Gets or sets the returned payments.
        /// </summary>
        public List<ReturnedPaymentInfo> ReturnedPaymentInfoList { get; set; }

        /// <summary>
        /// Gets or sets the fund allocations keyed by policy number.
        /// </summary>
        public Dictionary<string, List<FundAllocationInfo>> PolicyFundAllocationList { get; set; }

        /// <summary>
        /// Gets or sets the notification media.
        /// </summary>
        public List<Medium> NotificationMedia { get; set; }

        /// <summary>
        /// Gets or sets the pending loan request.
        /// </summary>
        public PendingLoanRequest PendingLoanRequest { get; set; }

        /// <summary>
        /// Gets or sets the documents keyed by policy number.
        /// </summary>
        public Dictionary<string, CorrespondenceDocs> PolicyDocuments { get; set; }

        /// <summary>
        /// Gets or sets the documents not yet viewed, keyed by policy number.
        /// </summary>
        public Dictionary<string, List<Document>> NewPolicyDocuments { get; set; }

        #endregion
    }
}
