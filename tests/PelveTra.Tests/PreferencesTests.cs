/*
 * Checks the Preferences and Security & Login pages, reached through the app menu after a sign-in,
 * with a logout in every finally block. The contact and paperless test changes values through the
 * screen and then reads them back through the app's own managers. This checks what the server
 * saved, not only what the view model shows. Manager resolves a manager on PhoneHost.Loop, and
 * Await runs its call there and blocks until the task finishes.
 */
using PelveTra.Business;
using PelveTra.Host;
using PelveTra.Utilities;
using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Preferences and Security &amp; Login, from the app menu, as the seeded user agarcia.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class PreferencesTests(AppFixture app)
    {
        [Fact]
        public void AContactChangeAndAPaperlessChangeAreReadBackFromTheServer()
        {
            try
            {
                InboxTests.SignInPastWelcome(app, "agarcia");
                app.Do("tap image", "tap My Account", "tap Preferences");
                Assert.Equal("PreferencesView", app.Page);

                // The email is saved twice, so the second save overwrites a value this test has
                // just set, whatever value was seeded.
                app.Do("tap Edit", "type Email ana.garcia@example.info", "tap Save");
                Assert.Equal("ana.garcia@example.info", app.ViewModel<PreferencesViewModel>().ContactDictionary["Email"]);
                app.Do("tap Edit", "type Email ana.m.garcia@example.com", "tap Save");
                Assert.Equal("PreferencesView", app.Page);
                Assert.Equal("ana.m.garcia@example.com", app.ViewModel<PreferencesViewModel>().ContactDictionary["Email"]);

                // The flag is read before the toggle so the server value can be checked against
                // its inverse: false here means PaperLess must come back true.
                bool paperless = app.ViewModel<PreferencesViewModel>().IsGoGreen;
                app.Do("tap Yes, Let's Go Paperless", "back");

                var customers = Manager<ICustomerManager>();
                var contacts = Await(() => customers.GetContactDetails()).Result.Contacts;
                // The new email must be stored as the contact of type EM.
                Assert.Contains(contacts, c => c.ContactType == "EM" && c.ContactInfo == "ana.m.garcia@example.com");
                Assert.Equal(!paperless, Await(() => customers.GetPaperlessPreference()).Result.PaperLess);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void AWrongOldPasswordShowsTheError()
        {
            try
            {
                InboxTests.SignInPastWelcome(app, "agarcia");
                string screen = app.Do("tap image", "tap My Account", "tap Security & Login",
                    "type Old Password* Wrong123!", "type Create New Password * Garcia2027!", "type Confirm Password * Garcia2027!",
                    "tap Change Password");
                Assert.Contains("Old Password is incorrect.", screen);
                app.Do("tap Ok");
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        private static T Manager<T>() => PhoneHost.Loop.Invoke(() => DependencyProvider.Instance.GetInstance<T>());

        /// <summary>Runs a manager's call on the app's main thread and waits for its answer.</summary>
        private static T Await<T>(Func<Task<T>> call) => PhoneHost.Loop.Invoke(call).GetAwaiter().GetResult();
    }
}
