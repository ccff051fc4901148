using PelveTra.Business;
using PelveTra.Host;
using PelveTra.Models;
using PelveTra.Utilities;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// What runs without a screen of its own: deep links before and after sign-in (a statement's
    /// opens it, one to another's policy shows an error), push registration and the user-activity log.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class DeepLinkTests(AppFixture app)
    {
        [Fact]
        public void ALinkBeforeSignInIsKeptForAfterItAndALaterLinkOpensItsPage()
        {
            try
            {
                if (app.Page == "FirstTimeLandingView")
                {
                    app.Do("tap Login");
                }
                app.Do("link inbox");
                Assert.Equal("RegistrationView", app.Page);
                app.Do("tap Cancel");

                InboxTests.SignInPastWelcome(app, "msmith");
                Assert.Equal("InboxView", app.Page);

                // A statements link opens the policy's latest statement; one to another's policy shows an error.
                string screen = app.Do("tap Home", "link https://links.example/app?SectionName=statements&PolicyNumber=A1000003");
                Assert.Equal("ShowPdfView", app.Page);
                Assert.Contains("D-A1000003-01.pdf]", screen);
                // On the policy's page the same link reloads it to the statement.
                app.Do("tap navigate_back_icon", "link ?SectionName=statements&PolicyNumber=A1000003");
                Assert.Equal("ShowPdfView", app.Page);
                app.Do("link inbox");
                Assert.Equal("InboxView", app.Page);
                Assert.Contains("| The linked policy is not on your account.", app.Do("link ?SectionName=statements&PolicyNumber=L1000001"));
                app.Do("tap Ok");
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void LoggedEventsReachTheServerAtSignInAndLeaveThePhone()
        {
            const string menuOpened = "msmith: Opened the app menu";
            try
            {
                InboxTests.SignInPastWelcome(app, "msmith");
                Assert.Contains("registered for msmith", app.ServerLog);
                PhoneHost.Loop.Invoke(() => { ActivityLog.LogUAEvent((int)UserActivityEventId.MenuOpen); return true; });
                Assert.True(Wait(() => ActivityLog.GetUAEventsLog().Any(e => e.EventId == (int)UserActivityEventId.MenuOpen)));
                int sent = Count(menuOpened);
                // An event logged while an upload is in flight stays on the phone for the next one.
                Task upload = PhoneHost.Loop.Invoke(() => { var task = ActivityLog.SendUAEventsLog(); ActivityLog.LogUAEvent((int)UserActivityEventId.MenuOpen); return task; });
                Assert.True(upload.Wait(10000) && Wait(() => Count(menuOpened) == sent + 1));
                Assert.Single(PhoneHost.Loop.Invoke(() => ActivityLog.GetUAEventsLog().Where(e => e.EventId == (int)UserActivityEventId.MenuOpen).ToList()));
                sent = Count(menuOpened);
                InboxTests.LogOut(app);

                InboxTests.SignInPastWelcome(app, "msmith");
                Assert.True(Wait(() => Count(menuOpened) > sent && !ActivityLog.GetUAEventsLog().Any(e => e.EventId == (int)UserActivityEventId.MenuOpen)));
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        private static IUserActivityDataManager ActivityLog => DependencyProvider.Instance.GetInstance<IUserActivityDataManager>();

        private int Count(string text) => app.ServerLog.Split(text).Length - 1;

        private static bool Wait(Func<bool> condition)
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end; Thread.Sleep(100))
            {
                if (PhoneHost.Loop.Invoke(condition))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
