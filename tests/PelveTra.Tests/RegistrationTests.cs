using PelveTra.Host;
using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Registering an online account from the landing or login page, then the welcome setup of its
    /// first sign-in. The stand-in's unregistered customers: Robert Brown and the Brown Family Trust.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class RegistrationTests(AppFixture app)
    {
        [Fact]
        public void ACustomerRegistersAndHisFirstSignInRunsTheWelcomeSetup()
        {
            try
            {
                app.Do(app.Page == "FirstTimeLandingView" ? "tap Register" : "tap Register an Account",
                       "type SSN or ITIN 412345678", "type Birth Year (YYYY) 1980",
                       "type Email Address rob.brown@example.com", "type Mobile Number 5554443322", "tap Next");
                // His e-mail and mobile match the records: the code goes to that e-mail.
                app.Do($"type Enter Code {app.Passcode()}", "tap Confirm");
                Assert.Equal("RegisterUserView", app.Page);

                Assert.Contains("Registration Complete", app.Do("type Create Username rbrown", "type Create New Password Secret123!",
                                                                "type Confirm Password Secret123!", "tap Next"));
                app.Do("tap Login");
                Assert.Equal("LoginView", app.Page);

                app.SignIn("rbrown", "Secret123!");
                Assert.Equal("WelcomeSetupView", app.Page);
                app.Do("tap Get Started", "tap checkbox_unchecked", "tap checkbox_unchecked", "tap Agree",
                       "finger yes", "tap Enable Fingerprint Login", "tap Continue");
                Assert.Contains("You're now enrolled.", app.Do(""));
                app.Do("tap Finish");
                Assert.Equal("HomeView", app.Page);
                Assert.Contains("T1000007", app.Do(""));

                // The setup shows once: the next sign-in goes straight home.
                BackToStart();
                app.SignIn("rbrown", "Secret123!");
                Assert.Equal("HomeView", app.Page);
            }
            finally
            {
                BackToStart();
            }
        }

        [Fact]
        public void ATakenUsernameShowsTheServicesError()
        {
            try
            {
                app.Do(app.Page == "FirstTimeLandingView" ? "tap Register" : "tap Register an Account", "tap TRUST/CORPORATE",
                       "type Trust or Corporate Tax ID 862345678", "type Policy Number T1000007",
                       "type Insured Year of Birth (YYYY) 1980", "tap Next");
                Assert.Equal("RegistrationStep2View", app.Page);
                app.Do("type Email Address brown.trust@example.com", "type Mobile Number 5554443322", "tap Next");

                Assert.Contains("Username already taken!", app.Do("type Create Username msmith"));
                Assert.False(app.ViewModel<RegisterUserViewModel>().IsUsernameAccepted);
            }
            finally
            {
                BackToStart();
            }
        }

        /// <summary>
        /// Logs out, or leaves the registration pages, to the page the app starts on.
        /// </summary>
        private void BackToStart()
        {
            if (app.Page is not ("LoginView" or "FirstTimeLandingView"))
            {
                var viewModel = app.ViewModel<BaseViewModel>();
                PhoneHost.Loop.Invoke(() => { viewModel.Logout(); return true; });
                app.Do("");
            }
        }
    }
}
