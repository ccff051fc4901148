using PelveTra.Business;
using PelveTra.Host;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// The inbox, from the footer: a message opened is read on the server, a message deleted is gone.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class InboxTests(AppFixture app)
    {
        [Fact]
        public void AnOpenedMessageIsReadAndADeletedOneIsGone()
        {
            try
            {
                SignInPastWelcome(app, "msmith");
                app.Do("tap Inbox");
                Assert.Equal("InboxView", app.Page);
                Assert.Contains(app.ViewModel<InboxViewModel>().NotificationList, m => m.QueueId == "Q-5011" && !m.IsRead);

                app.Do("tap Contact information updated");
                Assert.Equal("InboxNotificationView", app.Page);
                Assert.True(ServerMessages().Single(m => m.QueueId == "Q-5011").IsRead);

                app.Do("tap Delete");
                Assert.Equal("InboxView", app.Page);
                Assert.DoesNotContain(ServerMessages(), m => m.QueueId == "Q-5011");
                Assert.DoesNotContain(app.ViewModel<InboxViewModel>().NotificationList, m => m.QueueId == "Q-5011");
            }
            finally
            {
                LogOut(app);
            }
        }

        [Fact]
        public void ARepeatedPlaceholderAndANullValueKeepTheMessage()
        {
            var inbox = PhoneHost.Loop.Invoke(() => DependencyProvider.Instance.GetInstance<IInboxManager>());
            string text = PhoneHost.Loop.Invoke(() => inbox.GetFormattedText("{{PolicyNumber}}: {{Note}}statement for {{PolicyNumber}}.",
                new Dictionary<string, object> { ["PolicyNumber"] = "L1000001", ["Note"] = null }, out _));
            Assert.Equal("L1000001: statement for L1000001.", text);
        }

        /// <summary>The signed-in user's messages as the server now holds them.</summary>
        private static List<InboxMessageInfo> ServerMessages() =>
            PhoneHost.Loop.Invoke(() => DependencyProvider.Instance.GetInstance<IInboxManager>().GetInboxNotifications()).GetAwaiter().GetResult();

        /// <summary>
        /// Signs in and accepts what the first sign-in on this phone asks (the contact check, the
        /// welcome setup), so the app goes on to its landing page.
        /// </summary>
        internal static void SignInPastWelcome(AppFixture app, string username)
        {
            string screen = app.SignIn(username, "Welcome1!");
            for (int step = 0; step < 15; step++)
            {
                string tap = screen.Contains("--- ContactVerificationPopup ---") ? "Confirm"
                    : app.Page != "WelcomeSetupView" ? null
                    : new[] { "checkbox_unchecked", "Get Started", "Agree", "Continue", "Finish" }.FirstOrDefault(t => screen.Contains($"<{t}>") || screen.Contains($"( {t} )\n"));
                if (tap == null)
                {
                    return;
                }
                screen = app.Do("tap " + tap);
            }
        }

        /// <summary>Logs out from whatever page is open, back to the login page.</summary>
        internal static void LogOut(AppFixture app)
        {
            PhoneHost.Loop.Invoke(() =>
            {
                (app.Host.TopPage?.BindingContext as BaseViewModel)?.Logout();
                return true;
            });
            app.Do("");
        }
    }
}
