using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Payments, from the footer: a one-time payment made through the payment, confirmation and
    /// success pages is listed among the scheduled payments and can be cancelled; a bank account
    /// whose routing number fails the bank check is refused with the check's message.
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
    }
}
