using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// The home page after a sign-in: the policy cards, a card opening its policy, and a returned
    /// payment's card once dismissed; the pending applications and one application's status, with
    /// the login page, not the welcome setup, behind them.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class HomeTests(AppFixture app)
    {
        [Fact]
        public void HomeListsTheSeededPoliciesAndACardOpensItsPolicy()
        {
            try
            {
                ReachHome("jdoe", "John A Doe");

                var cards = WaitFor(() => app.ViewModel<HomeViewModel>().ActivePolicyCardList);
                Assert.Equal(new[] { "L1000001", "U1000002" }, cards.Select(card => card.PolicyNumber).Order());
                Assert.Contains("Policy #U1000002", app.Do(""));

                app.Do("tap Policy #U1000002");
                Assert.Equal("PolicyDetailsView", app.Page);
            }
            finally
            {
                Logout();
            }
        }

        [Fact]
        public void ADismissedReturnedPaymentStaysDismissed()
        {
            try
            {
                ReachHome("jdoe", "Doe Family Trust");
                // The returned payments load in the background, after the policy cards.
                Assert.NotEmpty(WaitFor(() => app.ViewModel<HomeViewModel>().ReturnedPaymentInfoList));
                Assert.Contains("Premium Payment Returned", app.Do(""));

                app.Do("tap Dismiss");
                Logout();
                ReachHome("jdoe", "Doe Family Trust");

                Assert.Empty(WaitFor(() => app.ViewModel<HomeViewModel>().ReturnedPaymentInfoList));
                Assert.DoesNotContain("<Dismiss>", app.Do(""));
            }
            finally
            {
                Logout();
            }
        }

        [Fact]
        public void AnAccountWithOnlyApplicationsListsThemAndOpensTheirStatus()
        {
            try
            {
                string screen = ReachLanding("kchen", null, "NewBusinessPolicyListView");
                Assert.Contains("Policy# NB2000009", screen);

                screen = app.Do("tap Term Life");

                Assert.Equal("NewBusinessPolicyStatusView", app.Page);
                Assert.Contains("In review (In Progress)", screen);

                // Back to the list, then back from it: the welcome setup of the first sign-in is not behind it.
                app.Do("tap navigate_back_icon", "tap navigate_back_icon");
                Assert.Equal("LoginView", app.Page);
            }
            finally
            {
                Logout();
            }
        }

        private string ReachHome(string user, string account) => ReachLanding(user, account, "HomeView");

        /// <summary>
        /// Signs in and goes on to the account's first page: the welcome setup of a first sign-in on this
        /// phone, the contact check and the account choice.
        /// </summary>
        private string ReachLanding(string user, string account, string landing)
        {
            string screen = app.SignIn(user, "Welcome1!");
            for (int step = 0; step < 15 && app.Page != landing; step++)
            {
                string command = app.Page switch
                {
                    "ChooseAccountView" => $"tap {account}",
                    "WelcomeSetupView" when screen.Contains("checkbox_unchecked") => "tap checkbox_unchecked",
                    "WelcomeSetupView" => new[] { "Get Started", "Agree", "Continue", "Finish" }.Select(button => "tap " + button)
                                              .FirstOrDefault(tap => screen.Contains(tap[4..] + ">") || screen.Contains($"( {tap[4..]} )")) ?? "",
                    _ when screen.Contains("--- ContactVerificationPopup ---") => "tap Confirm",
                    _ => "",
                };
                screen = app.Do(command);
            }
            Assert.Equal(landing, app.Page);
            return screen;
        }

        /// <summary>Reads a value on the main thread until it is set (or 30 s passed).</summary>
        private static T WaitFor<T>(Func<T> read) where T : class
        {
            T value = PelveTra.Host.PhoneHost.Loop.Invoke(read);
            for (var end = DateTime.UtcNow.AddSeconds(30); value == null && DateTime.UtcNow < end; Thread.Sleep(200))
            {
                value = PelveTra.Host.PhoneHost.Loop.Invoke(read);
            }
            Assert.NotNull(value);
            return value;
        }

        /// <summary>Logs out through the app menu, back to the login page.</summary>
        private void Logout()
        {
            if (app.Page is "LoginView" or "FirstTimeLandingView")
            {
                return;
            }
            if (app.Page != "HomeView" && app.Do("").Contains("<Home>"))
            {
                app.Do("tap Home");
            }
            app.Do("tap image", "tap Logout");
            Assert.Equal("LoginView", app.Page);
        }
    }
}
