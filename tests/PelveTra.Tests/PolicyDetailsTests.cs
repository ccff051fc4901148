using System.Globalization;
using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Policy details (job 6): a policy card opens the policy's tabs and summary; a document opens
    /// as a PDF; the interest-credited calendar opens on its picker's date, and a reversed range
    /// leaves both pickers to correct it.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class PolicyDetailsTests(AppFixture app)
    {
        [Fact]
        public void ALifePolicyShowsItsTabsAndSummaryAndADocumentOpensAsAPdf()
        {
            try
            {
                SignInToHome("jdoe", "John A Doe");
                string screen = app.Do("tap Policy #L1000001");

                Assert.Equal("PolicyDetailsView", app.Page);
                var policyDetails = app.ViewModel<PolicyDetailsViewModel>();
                Assert.Equal("L1000001", policyDetails.PolicyNumber);
                Assert.Equal("$150.00", policyDetails.NextPaymentDueAmount);
                Assert.Contains("<Death Benefit>", screen);
                Assert.Contains("<$247,500.00>", screen);
                foreach (string tab in new[] { "SUMMARY", "DETAILS", "BENEFICIARIES", "LOAN", "TRANSACTIONS", "DOCUMENTS" })
                {
                    Assert.Contains($"<{tab}>", screen);
                }
                Assert.DoesNotContain("<ALLOCATIONS>", screen);

                Assert.Contains("Jane Doe", WaitFor("tap BENEFICIARIES", "Jane Doe"));
                screen = WaitFor("tap DOCUMENTS", "<Annual Statement>");
                Assert.Contains("<Annual Statement>", screen);

                screen = app.Do("tap Annual Statement");
                Assert.Equal("ShowPdfView", app.Page);
                var pdf = app.ViewModel<ShowPdfViewModel>();
                Assert.True(pdf.IsDocumentAvailable);
                Assert.StartsWith("%PDF", File.ReadAllText(pdf.filePath));
                Assert.Contains("[web: file://", screen);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void AnAnnuityWithAnIncomeRiderShowsItsProjections()
        {
            try
            {
                SignInToHome("msmith", "Mary K Smith");
                string screen = app.Do("tap Policy #A1000003");

                var policyDetails = app.ViewModel<PolicyDetailsViewModel>();
                Assert.True(policyDetails.IsGLIRProjectionsVisible);
                Assert.Equal("65", policyDetails.Projections.Age1);
                Assert.Contains("Guaranteed Lifetime Income Projections", screen);
                // A flexible premium annuity has no loan tab.
                Assert.DoesNotContain("<LOAN>", screen);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void TheInterestCalendarOpensOnThePickersDateAndAReversedRangeKeepsThePickers()
        {
            try
            {
                SignInToHome("jdoe", "John A Doe");
                app.Do("tap Policy #U1000002");
                WaitFor("tap ALLOCATIONS", "( Start Date )");
                var policyDetails = app.ViewModel<PolicyDetailsViewModel>();
                var start = DateTime.ParseExact(policyDetails.InterestCreditedStartDate, "dd MMM, yyyy", CultureInfo.InvariantCulture);
                Assert.Contains($"<{start.ToString("MMMM yyyy", CultureInfo.InvariantCulture)}>", app.Do("tap Start Date"));
                app.Do("tap Cancel");

                // The end date opens on today, a year after the start: back 13 months, the 15th comes before the start.
                app.Do("tap End Date");
                for (int i = 0; i < 13; i++)
                {
                    app.Do("tap navigate_icon_green 1");
                }
                string screen = app.Do("tap 15", "tap Done");
                Assert.Equal(start.AddMonths(-1).ToString("15 MMM, yyyy", CultureInfo.InvariantCulture), policyDetails.InterestCreditedEndDate);
                Assert.Contains("( Start Date )", screen);
                Assert.Contains("( End Date )", screen);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        /// <summary>
        /// Signs in (past the welcome setup) to the home page of the account.
        /// </summary>
        private void SignInToHome(string username, string account)
        {
            InboxTests.SignInPastWelcome(app, username);
            if (app.Page == "ChooseAccountView")
            {
                app.Do($"tap {account}");
            }
            Assert.Equal("HomeView", app.Page);
        }

        /// <summary>
        /// Carries out the command, then redraws until the text shows (a tab loads after it is shown).
        /// </summary>
        private string WaitFor(string command, string text)
        {
            string screen = app.Do(command);
            for (int i = 0; i < 40 && !screen.Contains(text); i++)
            {
                Thread.Sleep(250);
                screen = app.Do("");
            }
            return screen;
        }
    }
}
