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
            app.SignIn("jdoe", "Welcome1!");
            try
            {
                ToHome("John A Doe");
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
                app.Do("tap image", "tap Logout");
            }
        }

        [Fact]
        public void AnAnnuityWithAnIncomeRiderShowsItsProjections()
        {
            app.SignIn("msmith", "Welcome1!");
            try
            {
                ToHome("Mary K Smith");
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
                app.Do("tap image", "tap Logout");
            }
        }

        /// <summary>
        /// From after the passcode to the home page: the contact check, the welcome setup of a first
        /// sign-in on this phone, the account choice.
        /// </summary>
        private void ToHome(string account)
        {
            for (int i = 0; i < 15 && app.Page != "HomeView"; i++)
            {
                string screen = app.Do("");
                if (screen.Contains("--- ContactVerificationPopup ---"))
                {
                    app.Do("tap Confirm");
                }
                else if (screen.Contains("--- MFAPopup ---"))
                {
                    app.Do($"type Enter Code {app.Passcode()}", "tap Confirm");
                }
                else if (app.Page == "ChooseAccountView")
                {
                    app.Do($"tap {account}");
                }
                else if (app.Page == "WelcomeSetupView")
                {
                    app.Do(screen.Contains("<Get Started>") ? "tap Get Started"
                        : screen.Contains("<checkbox_unchecked>") ? "tap checkbox_unchecked"
                        : screen.Contains("( Agree )") ? "tap Agree"
                        : screen.Contains("( Continue )") ? "tap Continue"
                        : "tap Finish");
                }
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
