/*
 * Drives the login page's forgot-username and forgot-password flows through the fixture's text
 * commands, checking the page name and screen text after each step. Each test first reaches the
 * login page through GoToLogin. The reset test is refused a reused password, resets to a new one
 * and signs in with it. Its finally block logs out, so later tests in the collection can start
 * from the login page.
 */
using PelveTra.Host;
using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Forgot username, forgot password and reset password, from the login page against the API
    /// stand-in. The reset uses the seeded user hpark, whom no other test signs in.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class ForgotPasswordTests(AppFixture app)
    {
        [Fact]
        public void AResetPasswordSignsIn()
        {
            try
            {
                GoToLogin();
                app.Do("tap Password", "type Username hpark", "type Email Address helen.park@example.com", "tap Validate & Send Code");
                Assert.Equal("ForgotPasswordView", app.Page);
                // The code is read from the fixture after Validate & Send Code, so this step must
                // come after that tap.
                app.Do($"type Enter Code {app.Passcode()}", "tap Confirm");
                Assert.Equal("ResetPasswordView", app.Page);

                // A password the user had is refused with the password-history text.
                var screen = app.Do("type Create New Password Welcome1!", "type Confirm Password Welcome1!", "tap Reset");
                Assert.Contains("You cannot use the last 5 passwords.", screen);

                // The refusal dialog has to be dismissed with Ok before the two password fields
                // can be typed again.
                screen = app.Do("tap Ok", "type Create New Password Harbor77!", "type Confirm Password Harbor77!", "tap Reset");
                Assert.Contains("Your password has been reset.", screen);
                app.Do("tap Ok");
                Assert.Equal("LoginView", app.Page);

                app.SignIn("hpark", "Harbor77!");
                // Any page but LoginView counts as signed in, since a first sign-in may stop on a
                // setup page.
                Assert.NotEqual("LoginView", app.Page);
            }
            finally
            {
                LogOut();
            }
        }

        [Fact]
        public void AWrongLastNameIsRefusedAndTheRightOneSendsTheUsername()
        {
            // This test never signs in, so it needs no logout.
            GoToLogin();
            var screen = app.Do("tap Username", "type Email Address john.doe@example.com", "type Last Name Dough", "tap Validate & Send Email");
            Assert.Contains("Email or Lastname is Incorrect", screen);

            // Only the last name is retyped; the email typed before stays in its field.
            screen = app.Do("tap Ok", "type Last Name Doe", "tap Validate & Send Email");
            Assert.Contains("Username Sent", screen);
            app.Do("tap Ok");
            Assert.Equal("LoginView", app.Page);
        }

        private void GoToLogin()
        {
            if (app.Page == "FirstTimeLandingView")
            {
                app.Do("tap Login");
            }
        }

        private void LogOut()
        {
            // Nothing to do when the landing or login page is already showing.
            if (app.Page is not ("LoginView" or "FirstTimeLandingView"))
            {
                PhoneHost.Loop.Invoke(() => { ((BaseViewModel)app.Host.TopPage.BindingContext).Logout(); return true; });
                // The empty command redraws the screen, so app.Page shows the page the logout led
                // to.
                app.Do("");
            }
        }
    }
}
