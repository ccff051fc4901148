/*
 * Drives the app through the shared fixture's command strings and checks sign-in results on both
 * the current page and the business facade's token and customer. Each test starts on whatever page
 * the previous test in the collection left, which may be the first-time landing page or the login
 * page. Each test ends by logging out in its finally block, so the next test again starts from one
 * of those two pages. The passcode sent to the user is read back through the fixture, so no code
 * is typed by hand.
 */
using PelveTra.Business;
using PelveTra.Host;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Sign-in from the login page: the passcode, the account choice, the errors, logout and the
    /// session that ends after 30 minutes asleep.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class SignInTests(AppFixture app)
    {
        [Fact]
        public void ASignInWithThePasscodeReachesTheChosenAccountsHomeAndTheMenuLogsOut()
        {
            try
            {
                SignInToChooseAccount();
                // The chosen account decides which policies the home page lists: the trust's
                // policy shows, while the personal policy of the same login does not.
                string screen = app.Do("tap Doe Family Trust");
                Assert.Equal("HomeView", app.Page);
                Assert.Contains("Policy #T1000005", screen);
                Assert.DoesNotContain("Policy #L1000001", screen);

                app.Do("tap image", "tap Logout");
                Assert.Equal("LoginView", app.Page);
                // Logging out from the menu clears the facade's authentication token as well as
                // leaving the page.
                Assert.Null(BusinessFacade.Instance.AuthenticationToken);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void EmptyFieldsAWrongPasswordAndAWrongPasscodeShowTheirErrors()
        {
            try
            {
                // The landing page has its own Login button, which leads to the login page these
                // steps type into.
                if (app.Page == "FirstTimeLandingView")
                {
                    app.Do("tap Login");
                }
                // The type commands carry no text, so both fields are empty when Login is tapped
                // and each field shows its own message.
                string screen = app.Do("type Username", "type Password", "tap Login");
                Assert.Contains("Please enter your username", screen);
                Assert.Contains("Please enter your password", screen);

                screen = app.Do("type Username jdoe", "type Password Welcome2!", "tap Login");
                Assert.Contains("Invalid username or password. Please try again.", screen);
                // A wrong password is refused before any passcode popup opens.
                Assert.DoesNotContain("--- MFAPopup ---", screen);

                // The username typed in the previous step is still in its field, so only the
                // password is retyped.
                app.Do("type Password Welcome1!", "tap Login");
                // The code is always wrong: 111111 when the real passcode is 000000, and 000000
                // otherwise.
                screen = app.Do($"type Enter Code {(app.Passcode() == "000000" ? "111111" : "000000")}", "tap Confirm");
                Assert.Contains("Wrong email or verification code.", screen);

                screen = app.Do("tap Cancel");
                Assert.DoesNotContain("--- MFAPopup ---", screen);
                Assert.Equal("LoginView", app.Page);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void ThirtyOneMinutesAsleepEndTheSession()
        {
            try
            {
                SignInToChooseAccount();
                // Five minutes asleep stays within the limit, so the home page remains.
                app.Do("tap John A Doe", "sleep 5");
                Assert.Equal("HomeView", app.Page);

                // After this longer sleep the limit has passed: the app returns to login and
                // clears both the token and the current customer.
                app.Do("sleep 31");
                Assert.Equal("LoginView", app.Page);
                Assert.Null(BusinessFacade.Instance.AuthenticationToken);
                Assert.Null(BusinessFacade.Instance.CurrentCustomer);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        /// <summary>
        /// Signs jdoe (two accounts) in; a first sign-in on this phone runs the welcome setup and
        /// opens the first account, so it is followed by a second sign-in.
        /// </summary>
        private void SignInToChooseAccount()
        {
            InboxTests.SignInPastWelcome(app, "jdoe");
            // A first sign-in on this phone goes through the welcome setup and lands on the first
            // account's home page. Logging out and signing in again brings up the account chooser.
            if (app.Page == "HomeView")
            {
                InboxTests.LogOut(app);
                app.SignIn("jdoe", "Welcome1!");
            }
            Assert.Equal("ChooseAccountView", app.Page);
        }
    }
}
