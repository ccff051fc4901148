/*
 * Drives the running app through AppFixture to change a policy's strategy allocations as the
 * seeded user tnguyen. Each test signs in, reaches the change page with OpenChangeAllocations,
 * enters percentages and taps through the steps, then checks the view model and, for the
 * successful case, the fund information the manager reads back. The finally block logs out, so the
 * next test in the shared app starts signed out.
 */
using PelveTra.Business;
using PelveTra.Host;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Change allocations (job 8), from a policy's allocations tab, for the seeded user tnguyen (an
    /// indexed universal life policy with a FAVE rider and an annuity), whom no other test uses.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class ChangeAllocationsTests(AppFixture app)
    {
        [Fact]
        public void ALifePolicysNewSplitOptionsAndFaveElectionAreRecorded()
        {
            app.SignIn("tnguyen", "Welcome1!");
            try
            {
                OpenChangeAllocations("U1100011");
                // 40 and 40 entered here plus the 20 left on the third strategy make 100, so
                // Continue moves to step 2.
                app.Do("type S&P 500 1-Year Point-to-Point Cap 40", "type S&P 500 1-Year Monthly Average 40", "tap Systematic Allocations on Renewing", "tap Continue");
                var viewModel = app.ViewModel<ChangeAllocationsViewModel>();
                Assert.True(viewModel.IsChangeAllocationsStep2Visible);

                // Choosing radio_off before Continue reaches step 3, where the FAVE rider is
                // shown.
                app.Do("tap radio_off", "tap Continue");
                Assert.True(viewModel.IsChangeAllocationsStep3Visible);
                Assert.Equal("Enhancer Max", viewModel.FaveRider);

                Assert.Contains("--- ChangeAllocationsSuccessPopup ---", app.Do("tap Submit"));

                // Read back through the fund manager for the policy held on the facade, after
                // Submit.
                var policy = BusinessFacade.Instance.CurrentCustomer.PolicyList.First(p => p.PolicyNumber == "U1100011");
                var funds = DependencyProvider.Instance.GetInstance<IFundAllocationsManager>().GetFundInformationForLife(policy).Result;
                // "R" is the SAR status expected after Systematic Allocations on Renewing;
                // FundList holds the new split in entry order.
                Assert.Equal("R", funds["SARStatus"]);
                Assert.Equal(new[] { 40, 40, 20 }, ((List<FundAllocationItem>)funds["FundList"]).Select(f => f.StrategyValue));
            }
            finally
            {
                app.Do("tap image", "tap Logout");
            }
        }

        [Fact]
        public void ATotalOtherThan100ShowsTheErrorAndStaysOnTheStrategies()
        {
            app.SignIn("tnguyen", "Welcome1!");
            try
            {
                OpenChangeAllocations("A1100012");
                // 60 with the annuity's other allocations totals 110, as the TotalAllocation check
                // below shows.
                string screen = app.Do("type Fixed Account 60", "tap Continue");

                Assert.Contains("Total of all percentages must equal 100%", screen);
                var viewModel = app.ViewModel<ChangeAllocationsViewModel>();
                Assert.Equal(110, viewModel.TotalAllocation);
                Assert.True(viewModel.IsChangeAllocationsStep1Visible);
            }
            finally
            {
                app.Do("tap image", "tap Logout");
            }
        }

        /// <summary>
        /// From after the passcode: the welcome setup of a first sign-in on this phone, the home
        /// page, the policy's allocations tab (it loads after it is shown) and its change link.
        /// </summary>
        private void OpenChangeAllocations(string policyNumber)
        {
            // At most 10 rounds while the welcome setup shows; each round reads the screen with an
            // empty command and taps the first control found, in the order of the chain.
            for (int i = 0; i < 10 && app.Page == "WelcomeSetupView"; i++)
            {
                string welcome = app.Do("");
                app.Do(welcome.Contains("<Get Started>") ? "tap Get Started"
                    : welcome.Contains("<checkbox_unchecked>") ? "tap checkbox_unchecked"
                    : welcome.Contains("( Agree )") ? "tap Agree"
                    : welcome.Contains("( Continue )") ? "tap Continue"
                    : "tap Finish");
            }
            app.Do($"tap Policy #{policyNumber}");
            string screen = app.Do("tap ALLOCATIONS");
            // The tab's content arrives after it shows, so the screen is polled every 250 ms up to
            // 40 times, about 10 seconds, until the link appears.
            for (int i = 0; i < 40 && !screen.Contains("<Change Strategy Allocations>"); i++)
            {
                Thread.Sleep(250);
                screen = app.Do("");
            }
            app.Do("tap Change Strategy Allocations");
            // Fails here if the link did not open the change page.
            Assert.Equal("ChangeAllocationsView", app.Page);
        }
    }
}
