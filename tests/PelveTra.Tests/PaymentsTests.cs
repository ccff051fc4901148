using System.Text.RegularExpressions;
using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Payments, from the footer: a one-time payment made through the payment, confirmation and
    /// success pages is listed among the scheduled payments and can be cancelled, as is one made from
    /// a policy's page; each auto payment can be skipped once in a row; a bank account whose routing
    /// number fails the bank check is refused with the check's message.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class PaymentsTests(AppFixture app)
    {
        [Fact]
        public void AOneTimePaymentIsScheduledAndCanBeCancelled()
        {
            try
            {
                InboxTests.SignInPastWelcome(app, "msmith");
                app.Do("tap Payments", "tap Pay Now");
                Assert.Equal("ProcessPaymentView", app.Page);

                app.Do("type Other Amount 12.34", "tap Continue");
                Assert.Equal("PaymentConfirmationView", app.Page);
                Assert.Equal("$12.34", app.ViewModel<PaymentConfirmationViewModel>().PaymentAmount);

                app.Do("tap Submit Payment");
                Assert.Equal("PaymentSuccessView", app.Page);
                Assert.Equal("Payment Success", app.ViewModel<PaymentSuccessViewModel>().SuccessTitle);

                app.Do("tap Close", "tap Payments");
                Assert.Equal("PaymentsView", app.Page);
                Assert.Contains(app.ViewModel<PaymentsViewModel>().scheduledPaymentList, p => p.PaymentDueAmount == "$12.34" && !p.IsAutoPayment);

                // The scheduled payment's details, then its deletion.
                app.Do("tap $12.34", "tap Delete Scheduled Payment", "tap Submit");
                Assert.DoesNotContain(app.ViewModel<PaymentsViewModel>().scheduledPaymentList, p => p.PaymentDueAmount == "$12.34");
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void ASkipOfOneAutoPaymentLeavesAnotherOnThePolicySkippableOnce()
        {
            try
            {
                SignInAsJohnADoe();
                // A quarterly loan auto payment beside the monthly premium one of L1000001 (the last Setup Auto-payment).
                app.Do("tap Payments", "tap Setup Auto-payment", "type Other Amount 75", "type Select Frequency Quarterly",
                       "tap Continue", "tap Submit Payment", "tap Close", "tap Payments");

                Assert.Contains("Skip Next Auto-payment", OpenScheduledAutoPayment("$150.00"));
                app.Do("tap Submit");
                Assert.Contains("Skip Next Auto-payment", OpenScheduledAutoPayment("$75.00"));

                app.Do("tap Submit");
                Assert.Contains("This auto-payment has already been skipped once.", OpenScheduledAutoPayment("$75.00"));
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void APolicysMakePaymentIsSavedAsAOneTimePayment()
        {
            try
            {
                SignInAsJohnADoe();
                app.Do("tap Policy #U1000002", "tap Make Payment", "type Other Amount 321", "tap Continue", "tap Submit Payment",
                       "tap Close", "tap Payments");
                Assert.Contains(app.ViewModel<PaymentsViewModel>().scheduledPaymentList, p => p.PaymentDueAmount == "$321.00" && !p.IsAutoPayment);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        [Fact]
        public void ABadRoutingNumberIsRefusedWithTheBankCheckMessage()
        {
            try
            {
                InboxTests.SignInPastWelcome(app, "msmith");
                app.Do("tap Payments", "tap Pay Now", "tap Edit",
                       "type Routing Number 123456789", "type Account Number 12345678", "type Re-type Account Number 12345678",
                       "type Account Type Checking", "tap Continue");

                var viewModel = app.ViewModel<ProcessPaymentViewModel>();
                Assert.Equal("ProcessPaymentView", app.Page);
                Assert.True(viewModel.IsBankVerificationErrorVisible);
                Assert.Equal("Please enter a valid routing number.", viewModel.BankVerificationError);
            }
            finally
            {
                InboxTests.LogOut(app);
            }
        }

        /// <summary>Signs jdoe in to his own account (L1000001 with a monthly premium auto payment, U1000002).</summary>
        private void SignInAsJohnADoe()
        {
            InboxTests.SignInPastWelcome(app, "jdoe");
            if (app.Page == "ChooseAccountView")
            {
                app.Do("tap John A Doe");
            }
        }

        /// <summary>Opens the scheduled auto payment of the amount and asks to skip it; returns the screen.</summary>
        private string OpenScheduledAutoPayment(string amount)
        {
            if (Regex.Match(app.Do(""), "<(Show \\d+ More)>") is { Success: true } more)
            {
                app.Do("tap " + more.Groups[1].Value);
            }
            return app.Do($"tap {amount}", "tap Update Auto-payment");
        }
    }
}
