using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using PelveTra.Host;
using PelveTra.Utilities;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Runs alone: the host sets process-wide MAUI state (dispatcher, Essentials, the platform
    /// application) and reads PELVETRA_API_URL.
    /// </summary>
    [CollectionDefinition(nameof(HostStartTests), DisableParallelization = true)]
    public class HostStartCollection
    {
    }

    /// <summary>
    /// The app started as the host starts it, against the API stand-in on a free loopback port.
    /// </summary>
    [Collection(nameof(HostStartTests))]
    public class HostStartTests
    {
        [Fact]
        public async Task TheStartReachesTheLandingOrLoginPage()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            string folder = Path.Combine(Path.GetTempPath(), "pelvetra-host-" + Guid.NewGuid().ToString("N"));
            WebApplication server = PelveTra.Api.Program.Build(["--urls", url, "--state", Path.Combine(folder, "api")]);
            await server.StartAsync();
            try
            {
                Environment.SetEnvironmentVariable("PELVETRA_API_URL", url);
                DependencyProvider.Instance.ServiceProvider = null;

                var host = new PhoneHost { Home = Path.Combine(folder, "phone") }.Start();
                string page = host.WaitForPage(TimeSpan.FromSeconds(60), "FirstTimeLandingView", "LoginView");

                Assert.Contains(page, new[] { "FirstTimeLandingView", "LoginView" });
                Assert.DoesNotContain("crash:", host.Execute(""));
            }
            finally
            {
                await server.StopAsync();
                await server.DisposeAsync();
                Directory.Delete(folder, true);
            }
        }
    }
}
