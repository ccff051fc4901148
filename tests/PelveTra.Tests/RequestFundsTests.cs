using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Request funds, from a policy's loans tab: a loan is reviewed and recorded as sent; an amount below the
    /// minimum is not taken. rlee's policies are used by no other test.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class RequestFundsTests(AppFixture app)
    {
        [Fact]
        public void ALoanOnALifePolicyIsRecorded()
        {
            try
            {
                OpenRequestFunds("L1000008");
                app.Do("tap Continue");
                Assert.Equal("Loan", app.ViewModel<RequestFundsViewModel>().FundMode);

                // An amount with cents is reviewed as it is sent, not as the slider's whole-dollar step.
                string screen = app.Do("tap Continue", "type Enter Amount 3456.78", "tap Next", "tap Participating Loan", "tap Continue", "tap Continue");
                Assert.Contains("Loan Amount\n$3,456.78\nReview and Submit", screen);
                screen = app.Do("tap checkbox_unchecked", "tap Submit");

                Assert.Contains("--- RequestFundsSuccessPopup ---", screen);
                Assert.Contains("L1000008: loan of 3456.78 by Check", app.ServerLog);
                Assert.Equal(5m, app.ViewModel<RequestFundsViewModel>().InterestRate);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void AnAmountBelowTheMinimumIsRefused()
        {
            try
            {
                OpenRequestFunds("U1000009");
                app.Do("tap Continue", "tap Withdrawal", "tap Continue");
                var viewModel = app.ViewModel<RequestFundsViewModel>();
                Assert.Equal(1000m, viewModel.MinFundAmount);

                string screen = app.Do("type Enter Amount 100");

                Assert.Contains("[: $1,000.00]", screen);
                Assert.Equal(1000m, viewModel.FinalAmount);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        /// <summary>Signs in as rlee and opens request funds from the policy's loans tab.</summary>
        private void OpenRequestFunds(string policyNumber)
        {
            InboxTests.SignInPastWelcome(app, "rlee");
            app.Do($"tap Policy #{policyNumber}", "tap LOAN", "tap Request Funds");
            Assert.Equal("RequestFundsView", app.Page);
        }
    }
}
