using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using PelveTra.DataAccess;
using PelveTra.Host;
using PelveTra.Utilities;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// The tests that run the app: one host per process (MAUI's dispatcher, Essentials and the
    /// platform application are process-wide), against the API stand-in on a free loopback port.
    /// </summary>
    [CollectionDefinition(nameof(AppCollection), DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// Starts the API stand-in and the app as the host starts it, and carries out a person's
    /// commands. The passcodes the stand-in writes to its console are read back from it.
    /// </summary>
    public sealed class AppFixture : IAsyncLifetime
    {
        private readonly StringBuilder console = new();
        private string folder;
        private WebApplication server;
        private string url;

        public PhoneHost Host { get; private set; }

        public async Task InitializeAsync()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            folder = Path.Combine(Path.GetTempPath(), "pelvetra-app-" + Guid.NewGuid().ToString("N"));
            Console.SetOut(TextWriter.Synchronized(new StringWriter(console)));
            server = PelveTra.Api.Program.Build(["--urls", url, "--state", Path.Combine(folder, "api")]);
            await server.StartAsync();
            Environment.SetEnvironmentVariable("PELVETRA_API_URL", url);
            DependencyProvider.Instance.ServiceProvider = null;
            LocalDatabase.DatabasePath = null;
            Host = new PhoneHost { Home = Path.Combine(folder, "phone") }.Start();
            Host.WaitForPage(TimeSpan.FromSeconds(60), "FirstTimeLandingView", "LoginView");
        }

        public async Task DisposeAsync()
        {
            await server.StopAsync();
            await server.DisposeAsync();
            Directory.Delete(folder, true);
        }

        /// <summary>Gets the name of the page on top.</summary>
        public string Page => PhoneHost.Loop.Invoke(() => Host.TopPage?.GetType().Name);

        /// <summary>Carries out the commands in turn and returns the screen after the last.</summary>
        public string Do(params string[] commands)
        {
            // Unit tests may have pointed the services at a container, a server and a database of their own.
            DependencyProvider.Instance.ServiceProvider = null;
            Environment.SetEnvironmentVariable("PELVETRA_API_URL", url);
            LocalDatabase.DatabasePath = null;
            string screen = null;
            foreach (string command in commands)
            {
                screen = Host.Execute(command);
                Assert.DoesNotContain("crash:", screen);
            }
            return screen;
        }

        /// <summary>Gets the page's view model.</summary>
        public T ViewModel<T>() => PhoneHost.Loop.Invoke(() => (T)Host.TopPage.BindingContext);

        /// <summary>Gets what the stand-in has written to its console.</summary>
        public string ServerLog => console.ToString();

        /// <summary>Gets the last one-time passcode the stand-in sent.</summary>
        public string Passcode() =>
            Regex.Matches(console.ToString(), @"one-time passcode.*: (\d{6})").Last().Groups[1].Value;

        /// <summary>
        /// Signs in from the login page (or the landing page) with the passcode, and returns the screen.
        /// </summary>
        public string SignIn(string username, string password)
        {
            if (Page == "FirstTimeLandingView")
            {
                Do("tap Login");
            }
            // A fingerprint login that the login page offers (fingerprint login turned on) is declined.
            if (PhoneHost.Loop.Invoke(() => Plugin.Fingerprint.CrossFingerprint.PendingRequest != null))
            {
                Do("finger no");
            }
            Do($"type Username {username}", $"type Password {password}", "tap Login");
            return Do($"type Enter Code {Passcode()}", "tap Confirm");
        }
    }
}
