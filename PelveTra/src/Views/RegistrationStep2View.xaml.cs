/*
 * Code-behind for the second registration step, which collects email, mobile and policy number. It
 * forwards entry events to the bound view model: keypad Enter moves focus or runs NextCommand, and
 * typing clears errors and re-checks values. Email and mobile validation runs when each field
 * loses focus.
 */
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class RegistrationStep2View : BaseView
{
    /// <summary>
    /// Each access re-reads BindingContext, and a new view model is created whenever the context is
    /// not a RegistrationStep2ViewModel.
    /// </summary>
    private RegistrationStep2ViewModel RegistrationStep2VM => BindingContext as RegistrationStep2ViewModel ?? new();

    public RegistrationStep2View()
    {
        InitializeComponent();

        // The background image takes 60% of the screen, so an 800-unit screen gives 480.
        backgroundImage.HeightRequest = App.ScreenHeight * .6;

        // When the keypad's 'Enter' key is tapped
        entryEmail.KeypadReturnKeyTapped += (sender, e) => entryMobile.TextEntry.Focus();
        // From mobile or policy number, Enter submits the step directly.
        entryMobile.KeypadReturnKeyTapped += (sender, e) => RegistrationStep2VM.NextCommand.Execute(null);
        entryPolicyNumber.KeypadReturnKeyTapped += (sender, e) => RegistrationStep2VM.NextCommand.Execute(null);
    }

    private void OnEmailTextChanged(object sender, TextChangedEventArgs e)
    {
        RegistrationStep2VM.EmailError = string.Empty;
        // Editing the email resets the availability result, so it is checked again on unfocus.
        RegistrationStep2VM.IsEmailAvailableForRegistration = false;
        RegistrationStep2VM.AccessibilityNext = "Next";
    } 

    private void OnEmailEntryUnfocused(object sender, FocusEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(RegistrationStep2VM.TrustEmail))
            return;

        RegistrationStep2VM.ValidateEmailAddress(RegistrationStep2VM.TrustEmail);
    }


     private void OnMobileTextChanged(object sender, TextChangedEventArgs e)
    {
        RegistrationStep2VM.TrustMobileError = string.Empty;

        if (string.IsNullOrWhiteSpace(e.NewTextValue))
            return;

        // The reformatted number is written back to TrustMobile.
        RegistrationStep2VM.TrustMobile = e.NewTextValue.ToPhoneNumberFormat();

        if (RegistrationStep2VM.IsValidMobile)
            RegistrationStep2VM.AccessibilityNext = "Next";
        else
            RegistrationStep2VM.TrustMobileError = "Please enter a valid Mobile Number";
    }

    private void OnMobileEntryUnfocused(object sender, FocusEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(RegistrationStep2VM.TrustMobile))
            return;

        // The formatted number must be exactly 12 characters long and also pass IsValidMobile.
        RegistrationStep2VM.IsValidTrustMobile = RegistrationStep2VM.TrustMobile.Length == 12 && RegistrationStep2VM.IsValidMobile;
    }

    private void OnEmailMobileInfoTapped(object sender, TappedEventArgs e)
    {
        // The tooltip is anchored to the tapped image inside scrollView.
        DisplayTooltip(scrollView, (Image)sender, "Your email address and mobile phone are used to provide extra security for your account.");
    }
}
