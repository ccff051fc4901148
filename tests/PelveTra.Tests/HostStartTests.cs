using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// The app started as the host starts it.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class HostStartTests(AppFixture app)
    {
        [Fact]
        public void TheStartReachesTheLandingOrLoginPage()
        {
            Assert.Contains(app.Page, new[] { "FirstTimeLandingView", "LoginView" });
            Assert.DoesNotContain("crash:", app.Do(""));
        }
    }
}
