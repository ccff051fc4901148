/*
 * Drives the app as jdoe through changing a policy's beneficiaries and checks the view model and
 * screen at each outcome. OpenChangeBeneficiaries signs in, passes the account choice and welcome
 * setup, and opens the change page from the beneficiaries tab; each test then edits and submits or
 * cancels, and logs out in finally. The tests cover a submission that gets a CB confirmation
 * number and then blocks a second change, primary shares that do not total 100 keeping step 1, and
 * an email error that clears on typing but returns on Continue.
 */
using PelveTra.ViewModels;
using Xunit;

namespace PelveTra.Tests
{
    /// <summary>
    /// Change beneficiaries (job 9), from a policy's beneficiaries tab: remove, edit and add
    /// beneficiaries, sign and submit; each type's shares must total 100.
    /// </summary>
    [Collection(nameof(AppCollection))]
    public class ChangeBeneficiariesTests(AppFixture app)
    {
        [Fact]
        public void ABeneficiaryChangeIsSubmittedAndRecordedWithAConfirmationNumber()
        {
            OpenChangeBeneficiaries("U1000002");
            try
            {
                // Remove Liam (the last card), give Emma 70% (she has no SSN, so an address), add Noah at 30%.
                app.Do("tap Edit Details", "tap Delete", "tap Edit Details", "type Allocation 70",
                    "type Address 12 Elm Street", "type Zip Code 78701", "type City Austin", "type State TX", "tap Save");
                // Unlike Emma, Noah is given an SSN and no address, with the 30% that brings the
                // contingent shares to 100.
                app.Do("tap + Add New Beneficiary", "type Beneficiary Type Contingent", "type Allocation 30", "type First Name Noah",
                    "type Last Name Doe", "type Relationship to Insured Son", "type Birth Date 05/01/2010", "type SSN 123-45-6789", "tap Save");
                var vm = app.ViewModel<ChangeBeneficiariesViewModel>();
                // Emma and Noah are listed as contingent in this order, and Liam is gone.
                Assert.Equal(new[] { "Emma Doe", "Noah Doe" }, vm.ContingentBeneficiaryList.Select(item => item.BeneficiaryName));

                string screen = app.Do("tap Continue", "tap Continue", "tap Submit");
                Assert.True(vm.IsChangeBeneficiariesSuccessPopupVisible);
                // The confirmation number starts with CB and is also shown on the success screen.
                Assert.StartsWith("CB", vm.ConfirmationNumber);
                Assert.Contains(vm.ConfirmationNumber, screen);

                // The request is in the customer's history now, so a second change waits for it.
                screen = app.Do("tap Close", "tap + Add New Beneficiary");
                // The request is recorded at once, so the block shows within the same session.
                Assert.Contains("submitted recently and is still being processed", screen);
                app.Do("tap Ok");
            }
            finally
            {
                app.Do("tap image", "tap Logout");
            }
        }

        [Fact]
        public void SharesThatDoNotTotal100ShowTheError()
        {
            OpenChangeBeneficiaries("L1000001");
            try
            {
                // Giving the primary beneficiary 60 leaves the primary shares short of 100.
                string screen = app.Do("tap Edit Details", "type Allocation 60", "type Address 1 Oak Street", "type Zip Code 78701",
                    "type City Austin", "type State TX", "tap Save", "tap Continue");

                Assert.Contains("The allocations of the primary beneficiaries must add up to 100%.", screen);
                // The error keeps the flow on step 1; Cancel then leaves the page before logout.
                Assert.True(app.ViewModel<ChangeBeneficiariesViewModel>().IsChangeBeneficiariesStep1Visible);
                app.Do("tap Cancel");
            }
            finally
            {
                app.Do("tap image", "tap Logout");
            }
        }

        [Fact]
        public void AnEmailErrorClearedByTypingShowsAgainOnTheNextContinue()
        {
            OpenChangeBeneficiaries("U1000002");
            try
            {
                // An invalid address on Continue raises the email error.
                app.Do("tap Continue", "type Email Address abc", "tap Continue");
                string screen = app.Do("type Email Address abcd");
                // Typing clears the message at once, even though "abcd" is still invalid.
                Assert.DoesNotContain("Please enter a valid Email ID", screen);

                screen = app.Do("tap Continue");
                // Validation runs again on Continue, so the error returns.
                Assert.Contains("Please enter a valid Email ID", screen);
                app.Do("tap Cancel");
            }
            finally
            {
                app.Do("tap image", "tap Logout");
            }
        }

        /// <summary>
        /// Signs jdoe in to his own account and opens the change page from the policy's
        /// beneficiaries tab.
        /// </summary>
        private void OpenChangeBeneficiaries(string policyNumber)
        {
            app.SignIn("jdoe", "Welcome1!");
            // Up to 15 rounds until HomeView: each reads the screen, picks John A Doe when asked
            // to choose an account, and answers the welcome setup with the first control found.
            for (int i = 0; i < 15 && app.Page != "HomeView"; i++)
            {
                string screen = app.Do("");
                if (app.Page == "ChooseAccountView")
                {
                    app.Do("tap John A Doe");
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
            // The add button on the beneficiaries tab is what opens the change page.
            app.Do($"tap Policy #{policyNumber}", "tap BENEFICIARIES", "tap + Add New Beneficiary");
            Assert.Equal("ChangeBeneficiariesView", app.Page);
        }
    }
}
