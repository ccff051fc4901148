/*
 * Tests the managers' fund-request, tab-list and login-flag rules without a network. Each test
 * constructs new repositories and managers over a new temporary database file, installs them
 * through a hand-made IServiceProvider, and resets the shared BusinessFacade fields the rules
 * read. HTTP calls reach InMemoryApi, which serves only the paths put into apiBodies, so a test
 * controls the transaction history by writing one entry. Errors the managers log are collected in
 * loggedErrors, so a test can assert that a result did not come from a caught failure. The
 * assembly attribute turns off parallel runs because the facade, container and database path are
 * process-wide.
 */
using System.Net;
using System.Text;
using PelveTra.Business;
using PelveTra.DataAccess;
using PelveTra.Models;
using PelveTra.Utilities;
using Xunit;
using static PelveTra.Utilities.Constants;

// The tests share the facade, the service container and the local database file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelveTra.Tests
{
    /// <summary>
    /// Eligibility, fund-limit and login-flag rules of the managers, run on their own code with
    /// the repositories on a temporary database and the API answered in memory.
    /// </summary>
    public class BusinessRulesTests
    {
        #region Setup

        /// <summary>
        /// Path-to-body map that InMemoryApi serves; SetLoanHistory fills it.
        /// </summary>
        private readonly Dictionary<string, string> apiBodies = new();
        /// <summary>
        /// Every exception passed to LogError; empty means the managers logged no failure.
        /// </summary>
        private readonly List<Exception> loggedErrors = new();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database file and
        /// new managers.
        /// </summary>
        public BusinessRulesTests()
        {
            // A new file name per instance, so no flag or row stored by one test is seen by
            // another.
            LocalDatabase.DatabasePath = Path.Combine(Path.GetTempPath(), $"pelvetra-{Guid.NewGuid():N}.db3");
            // Only these services exist; any other type resolves to null.
            var services = new Dictionary<Type, object>
            {
                { typeof(IAppLogService), new ListLogger(loggedErrors) },
                { typeof(IWebServiceHandler), new InMemoryApi(apiBodies) },
                { typeof(IConfigurationRepository), new ConfigurationRepository() },
                { typeof(ICustomerLoginRepository), new CustomerLoginRepository() },
                { typeof(IConfigurationManager), new ConfigurationManager() },
                { typeof(IFundAllocationsManager), new FundAllocationsManager() },
                { typeof(IPaymentManager), new PaymentManager() },
                { typeof(IPolicyManager), new PolicyManager() }
            };
            // Process-wide: anything resolved through DependencyProvider during the test now comes
            // from this map.
            DependencyProvider.Instance.ServiceProvider = new ServiceMap(services);

            // Every facade field these rules read is set again here, since earlier tests in the
            // process may have changed them.
            var facade = BusinessFacade.Instance;
            facade.UserName = "jdoe";
            facade.IsLoginInsideAllowedCountries = true;
            facade.PolicyTasks = new Dictionary<string, Task>();
            facade.CustomerTransactionsHistory = null;
            // An empty RequestLoanRestrictions leaves every limit unset, so each limit takes its
            // default unless a test fills that field.
            facade.CustomerAppMasterConfiguration = new CustomerAppMasterConfiguration
            {
                RequestLoanConfiguration = new RequestFundConfiguration { RequestLoanRestrictions = new RequestLoanRestrictions() }
            };
        }

        /// <summary>
        /// Looked up on each access; the map always returns the same PolicyManager instance.
        /// </summary>
        private IPolicyManager PolicyManager => DependencyProvider.Instance.GetInstance<IPolicyManager>();

        /// <summary>
        /// Builds INS whole-life policy I1000001 dated yearsInForce years before today as a
        /// yyyyMMdd string; 5 falls inside the 30-year in-force limit, 40 outside it.
        /// </summary>
        private static Policy InsPolicy(int yearsInForce) => new()
        {
            PolicyNumber = "I1000001",
            SystemCode = "INS",
            ProductClass = "Whole Life",
            PolicyDetails = new PolicyDetails
            {
                SignatureCode = "O",
                CoverageEffectiveDate = DateTime.Today.AddYears(-yearsInForce).ToString("yyyyMMdd")
            }
        };

        private void SetLoanHistory(int daysAgo)
        {
            // One loan request for I1000001, the policy InsPolicy builds, made daysAgo days before
            // now in sortable "s" format; doubled braces are literal braces in the interpolated
            // string.
            apiBodies["customers/jdoe/transactionshistory/v1"] =
                $"{{\"MELLELIAData\":{{\"LoanRequests\":[{{\"PolicyNumber\":\"I1000001\",\"Amount\":100,\"RequestDate\":\"{DateTime.Now.AddDays(-daysAgo):s}\"}}]}}}}";
        }

        #endregion

        [Fact]
        public async Task FundRequestNeedsAnInForcePolicyAndNoRecentRequest()
        {
            // 40 days back is outside the 10-day window, so only the policy's age decides the
            // first two checks.
            SetLoanHistory(40);
            // An INS policy issued within the in-force limit (30 years) may ask for funds ...
            Assert.True(await PolicyManager.IsEligibleForFundRequestBasedOnPolicyDetails(InsPolicy(5)));
            // ... one issued before it may not,
            Assert.False(await PolicyManager.IsEligibleForFundRequestBasedOnPolicyDetails(InsPolicy(40)));

            // nor one with a request inside the 10-day window of the history.
            SetLoanHistory(3);
            // 3 days back falls inside the window, so even the 5-year policy is refused.
            Assert.False(await PolicyManager.IsEligibleForFundRequestBasedOnPolicyDetails(InsPolicy(5)));
            // The refusals must come from the rules, not from errors the managers caught and
            // logged.
            Assert.Empty(loggedErrors);
        }

        [Fact]
        public async Task FundLimitsComeFromConfigurationElseTheirDefaults()
        {
            // The same object the constructor put on the facade, so changes here are what
            // GetFundRequestLimit reads.
            var restrictions = BusinessFacade.Instance.CustomerAppMasterConfiguration.RequestLoanConfiguration.RequestLoanRestrictions;
            // A parsable "0" is used as configured even though it is zero.
            restrictions.LoanSubmissionLimitDays = "0";
            // An unparsable value falls back to the default, 30.
            restrictions.PolicyInforceCheckLimit = "not a number";

            Assert.Equal(0, await PolicyManager.GetFundRequestLimit(FundLimitKeys.LOAN_REQUEST));
            Assert.Equal(30, await PolicyManager.GetFundRequestLimit(FundLimitKeys.POLICY_INFORCE));
            // Limits not set in the restrictions take their defaults: 21, 500 and 25000.
            Assert.Equal(21, await PolicyManager.GetFundRequestLimit(FundLimitKeys.PASSWORD_UPDATE));
            Assert.Equal(500, await PolicyManager.GetFundRequestLimit(FundLimitKeys.MIN_TRAD_LOAN_AMOUNT));
            Assert.Equal(25000, await PolicyManager.GetFundRequestLimit(FundLimitKeys.MAX_LIFE_LOAN_AMOUNT));
            // A key with no rule yields 0.
            Assert.Equal(0, await PolicyManager.GetFundRequestLimit("UNKNOWN"));
        }

        [Fact]
        public async Task PolicyTabsDropOnlyTheTabsThePolicyLacks()
        {
            // A term policy without funds or beneficiaries, whose load task is not (or no longer) kept.
            var policy = new Policy { PolicyNumber = "T1000001", SystemCode = "INS", ProductClass = "Term Life", PolicyDetails = new PolicyDetails() };

            // PolicyTasks was reset to an empty map, so this policy has no load task in it.
            var tabs = await PolicyManager.GetPolicyDetailsScreenTabList(policy);

            // The funds and beneficiaries tabs are dropped and the rest keep this order.
            Assert.Equal(new List<string> { "SUMMARY", "DETAILS", "TRANSACTIONS", "DOCUMENTS" }, tabs);
            // An inactive policy keeps only SUMMARY.
            Assert.Equal(new List<string> { "SUMMARY" }, await PolicyManager.GetPolicyDetailsScreenTabList(new Policy { IsInactive = true }));
        }

        [Fact]
        public void HomeCardFlagsAreKeptUnderBothOfTheirNames()
        {
            // This test's database file starts empty, so the flag reads false at first.
            var configuration = DependencyProvider.Instance.GetInstance<IConfigurationManager>();
            Assert.False(configuration.CheckDBLoginInfoValue(CustomerLoginRepositoryUpdateType.AutoPaymentFeatureCard));

            configuration.SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType.AutoPaymentFeatureCard);
            Assert.True(configuration.CheckDBLoginInfoValue(CustomerLoginRepositoryUpdateType.AutoPaymentFeatureCard));
            // The one stored flag also reads true under the DismissAutoPaymentFeature name.
            Assert.True(configuration.CheckDBLoginInfoValue(CustomerLoginRepositoryUpdateType.DismissAutoPaymentFeature));

            // The feedback card shows from the third login until the user acts on it.
            for (int login = 0; login < 3; login++)
            {
                // Three recorded logins reach the count at which the feedback card shows.
                configuration.SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType.UpdateLoginCount);
            }
            Assert.True(configuration.ShouldDisplayFeedbackCard());
            // Acting on the card stops it showing whatever the login count.
            configuration.SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType.FeedbackCardActionTaken);
            Assert.False(configuration.ShouldDisplayFeedbackCard());
        }

        #region Test doubles

        private sealed class ServiceMap(Dictionary<Type, object> services) : IServiceProvider
        {
            /// <summary>
            /// Unknown types get null, GetValueOrDefault's default, rather than an exception.
            /// </summary>
            public object GetService(Type serviceType) => services.GetValueOrDefault(serviceType);
        }

        private sealed class ListLogger(List<Exception> errors) : IAppLogService
        {
            public void LogMessage(string title, string message, Dictionary<string, string> additionalInfo = null)
            {
            }

            /// <summary>
            /// Only errors are kept; messages are dropped.
            /// </summary>
            public void LogError(Exception exception, bool trackUnderUserActivity = false) => errors.Add(exception);
        }

        /// <summary>
        /// Answers GET paths with the bodies given; anything else is not found.
        /// </summary>
        private sealed class InMemoryApi(Dictionary<string, string> bodies) : IWebServiceHandler
        {
            /// <summary>
            /// Only the path picks the answer: OK with the body as JSON, or 404 with no body set;
            /// the url info and request content are ignored.
            /// </summary>
            public Task<HttpResponseMessage> SendAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent) =>
                Task.FromResult(bodies.TryGetValue(servicePath, out var body)
                    ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body, Encoding.UTF8, "application/json") }
                    : new HttpResponseMessage(HttpStatusCode.NotFound));

            /// <summary>
            /// This and the members below throw NotSupportedException if called.
            /// </summary>
            public Task<string> RequestDataAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent) => throw new NotSupportedException();

            public Task<string> RequestRSSFeedAsync(string servicePath, ServiceUrlInfo serviceUrlInfo) => throw new NotSupportedException();

            public Task<Stream> GetDataStreamAsync(string url) => throw new NotSupportedException();

            public Task<Stream> GetDataStreamAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent) => throw new NotSupportedException();
        }

        #endregion
    }
}
