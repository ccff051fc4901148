using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// The app started as the host starts it; the host's numbered tap and its drawing of an HTML page.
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

        [Fact]
        public void TheFirstOfTwoSameTextItemsIsTappedByNumberAndAProductPageShowsItsHtmlText()
        {
            try
            {
                InboxTests.SignInPastWelcome(app, "jdoe");
                app.Do("tap John A Doe");
                // L1000001's card comes before U1000002's; both have View Details.
                string screen = app.Do("tap View Details 1", "tap Want to know more about this product?");
                Assert.Contains("\nWhole life insurance covers you for your whole life and builds cash value at a guaranteed rate.\n", screen + "\n");
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }
    }
}
