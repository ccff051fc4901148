/*
 * Runs the business managers over real HTTP against the API server that PelveTra.Api.Program
 * builds, on a loopback port chosen at start and with its state kept in a fresh temporary folder.
 * InitializeAsync starts that server, points PELVETRA_API_URL at it, and replaces the process-wide
 * DependencyProvider container with one holding the managers, so each test resolves them through
 * Get. SignIn leaves the session on BusinessFacade.Instance, which the managers read afterwards;
 * the error test instead sets an expired token by hand. xUnit calls InitializeAsync before each
 * test and DisposeAsync after it, so every test gets its own server and state folder.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// The managers against the API stand-in (stubs/api), started on a free loopback port: sign-in,
    /// a read, updates kept and read back, and the error answers the managers branch on.
    /// </summary>
    public class ApiStubTests : IAsyncLifetime
    {
        #region Server

        /// <summary>
        /// Built for each test instance; DisposeAsync stops and disposes it.
        /// </summary>
        private WebApplication server;
        /// <summary>
        /// Passed to the server as --state and deleted with its contents after the test, so one
        /// test's updates are not read by another.
        /// </summary>
        private string stateDirectory;

        public async Task InitializeAsync()
        {
            // Port 0 makes the OS pick a free loopback port; the listener only learns that number
            // and is stopped so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();

            // A new GUID in "N" format (no hyphens) makes the folder name unique for each test
            // instance.
            stateDirectory = Path.Combine(Path.GetTempPath(), "pelvetra-api-" + Guid.NewGuid().ToString("N"));
            server = PelveTra.Api.Program.Build(["--urls", url, "--state", stateDirectory]);
            await server.StartAsync();
            // The variable is process-wide and is not cleared in DisposeAsync; the next test's
            // InitializeAsync overwrites it with its own port.
            Environment.SetEnvironmentVariable("PELVETRA_API_URL", url);

            // Registered as 001's Framework/DependencyHelper.cs registers them.
            var services = new ServiceCollection();
            // TestLog discards every message and error.
            services.AddSingleton<IAppLogService, TestLog>();
            // Transient, so each resolution builds a new WebServiceHandler, while each manager is
            // a single instance within this container.
            services.AddTransient<IWebServiceHandler, WebServiceHandler>();
            services.AddSingleton<IAuthenticationManager, PelveTra.Business.AuthenticationManager>();
            services.AddSingleton<IConfigurationManager, ConfigurationManager>();
            services.AddSingleton<ICredentialsManager, CredentialsManager>();
            services.AddSingleton<ICustomerManager, CustomerManager>();
            services.AddSingleton<IInboxManager, InboxManager>();
            services.AddSingleton<IRegistrationManager, RegistrationManager>();
            // Replaces the process-wide container, so no manager built by an earlier test's
            // container is reused.
            DependencyProvider.Instance.ServiceProvider = services.BuildServiceProvider();
            // The facade is a process-wide singleton; clearing the token and master configuration
            // keeps an earlier test's session from carrying into this one.
            BusinessFacade.Instance.AuthenticationToken = null;
            BusinessFacade.Instance.CustomerAppMasterConfiguration = null;
        }

        public async Task DisposeAsync()
        {
            await server.StopAsync();
            await server.DisposeAsync();
            // The check covers a run in which the server never created the folder, since deleting
            // a missing directory throws.
            if (Directory.Exists(stateDirectory))
            {
                Directory.Delete(stateDirectory, true);
            }
        }

        /// <summary>
        /// Resolves from the container that InitializeAsync installed.
        /// </summary>
        private static T Get<T>() => DependencyProvider.Instance.GetInstance<T>();

        /// <summary>
        /// Every seeded user here shares one password; the assertion shows the manager's
        /// ErrorMessage when sign-in fails, and the tests rely on Authenticate leaving the token on
        /// the facade.
        /// </summary>
        private static async Task SignIn(string username = "jdoe")
        {
            var signIn = await Get<IAuthenticationManager>().Authenticate(username, "Welcome1!", null);
            Assert.True(signIn.IsSuccess, signIn.ErrorMessage);
            BusinessFacade.Instance.UserName = username;
        }

        #endregion

        [Fact]
        public async Task SignInGivesTheSessionThatReadsTheCustomerAndItsAccounts()
        {
            // A wrong password must be refused before any session exists.
            var refused = await Get<IAuthenticationManager>().Authenticate("jdoe", "wrong", null);
            Assert.False(refused.IsSuccess);

            await SignIn();
            // Reading the user name back out of the id token checks that the token on the facade
            // came from this sign-in.
            Assert.Equal("jdoe", Get<IAuthenticationManager>().ExtractInfoFromIdToken(BusinessFacade.Instance.AuthenticationToken.IdToken).UserName);
            var userInfo = await Get<IAuthenticationManager>().GetUserInfo();
            // Assert.Equal compares the sequences element by element, so both profile ids must
            // come back in this order.
            Assert.Equal(["P1001", "P1003"], userInfo.Result.UserAccounts.Select(a => a.ProfileId));

            var details = await Get<ICustomerManager>().GetCustomerDetails("P1001");
            // Assert.Single fails unless exactly one customer is returned, and returns that
            // customer.
            var customer = Assert.Single(details.Result.CustomersDetailsList);
            Assert.Equal(["L1000001", "U1000002"], customer.PolicyList.Select(p => p.PolicyNumber));
            Assert.Equal("Doe", customer.PolicyList[0].Insured[0].LastName);

            // A remembered sign-in (refresh token) opens a new session.
            var refreshed = await Get<IAuthenticationManager>().Authenticate(null, null, BusinessFacade.Instance.AuthenticationToken.RefreshToken);
            // Username and password were null, so this success rests on the refresh token alone.
            Assert.True(refreshed.IsSuccess);
        }

        [Fact]
        public async Task UpdatesAreKeptAndReadBack()
        {
            await SignIn();
            var customers = Get<ICustomerManager>();
            // The preference, contact and inbox calls below take no profile id; they act on this
            // CurrentCustomer, so it must be set first.
            BusinessFacade.Instance.CurrentCustomer = (await customers.GetCustomerDetails("P1001")).Result.CustomersDetailsList[0];

            // Each update is followed by a fresh read, so the check is against what the server
            // kept, not the value sent.
            Assert.True((await customers.UpdatePaperlessPreference(true)).Result);
            Assert.True((await customers.GetPaperlessPreference()).Result.PaperLess);

            // The contact type "EM" is the key the read-back below looks up.
            var contact = await customers.UpdateCustomerContact(new UpdateContactRequest { Contacts = [new ContactDetails { ContactType = "EM", ContactInfo = "john.new@example.com" }] });
            Assert.True(contact.IsSuccess, contact.ErrorMessage);
            var contacts = await customers.GetContactDetails();
            Assert.Equal("john.new@example.com", contacts.Result.Contacts.First(c => c.ContactType == "EM").ContactInfo);

            var inbox = Get<IInboxManager>();
            // First throws if the inbox has no unread message, so the seeded data must hold at
            // least one.
            var unread = (await inbox.GetInboxNotifications()).First(m => !m.IsRead);
            var update = await inbox.UpdateInboxNotifications([unread.QueueId], InboxUpdateMode.Read);
            Assert.True(update.Result.Status);
            // A fresh list is fetched and searched by QueueId to see the server's stored read
            // state.
            Assert.True((await inbox.GetInboxNotifications()).First(m => m.QueueId == unread.QueueId).IsRead);
        }

        [Fact]
        public async Task ErrorAnswersGiveTheMessagesTheScreensShow()
        {
            // No sign-in here: a user name plus an access token of "expired" go to the server, and
            // the manager must turn the refusal into "Session Timeout".
            BusinessFacade.Instance.UserName = "jdoe";
            BusinessFacade.Instance.AuthenticationToken = new AuthToken { AccessToken = "expired" };
            Assert.Equal("Session Timeout", (await Get<ICustomerManager>().GetCustomerDetails()).ErrorMessage);

            var credentials = Get<ICredentialsManager>();
            // The same last name with an unregistered email fails, while the registered email
            // succeeds.
            Assert.Equal("Email or Lastname is Incorrect", (await credentials.ResetUsername(ServiceType.ForgotUsername, "Doe", "nobody@example.com")).ErrorMessage);
            Assert.True((await credentials.ResetUsername(ServiceType.ForgotUsername, "Doe", "john.doe@example.com")).IsSuccess);

            var registration = Get<IRegistrationManager>();
            // jdoe exists in the seeded users, so the name is taken; newcustomer is not.
            Assert.Equal("Username already taken!", (await registration.ValidateUsername("jdoe")).ErrorMessage);
            Assert.True((await registration.ValidateUsername("newcustomer")).IsSuccess);
        }

        /// <summary>
        /// The app's log service is part 001; the managers only need somewhere to log.
        /// </summary>
        private sealed class TestLog : IAppLogService
        {
            /// <summary>
            /// Both members are empty, so nothing logged is kept.
            /// </summary>
            public void LogMessage(string title, string message, Dictionary<string, string> additionalInfo = null) { }

            public void LogError(Exception exception, bool trackUnderUserActivity = false) { }
        }
    }
}
