using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Policy details (job 6): a policy card opens the policy's tabs and summary; a document opens
    /// as a PDF.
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
