/*
 * Code-behind for a registration form section with SSN, birth year, email and mobile entries,
 * wired to a RegistrationViewModel taken from the binding context. Pressing the return key moves
 * focus from each entry to the next, and on the last entry it runs the view model's next command.
 * Each text change clears that field's error, normalises the input, stores it in the view model
 * and sets an error message from the view model's validity flag. Info taps raise TooltipTapped
 * with fixed explanatory text for the parent to show.
 */
using PelveTra.Controls;
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class IndividualRegistrationLayout : ContentView
{
    public CustomEntry SSNEntry => entrySSN;

    /// <summary>
    /// Without a RegistrationViewModel as binding context, each access builds a fresh instance, so
    /// values set through it are not kept between calls.
    /// </summary>
    private RegistrationViewModel RegistrationVM => BindingContext as RegistrationViewModel ?? new RegistrationViewModel();

    public IndividualRegistrationLayout()
    {
        InitializeComponent();
        entrySSN.KeypadReturnKeyTapped += (sender, e) => entryBirthYear.TextEntry.Focus();
        entryBirthYear.KeypadReturnKeyTapped += (sender, e) => entryEmail.TextEntry.Focus();
        entryEmail.KeypadReturnKeyTapped += (sender, e) => entryMobile.TextEntry.Focus();
        // The mobile entry is last in the focus chain, so its return key advances the flow instead
        // of moving focus.
        entryMobile.KeypadReturnKeyTapped += (sender, e) => RegistrationVM.NextCommand.Execute(null);
    }

    /// <summary>
    /// On SSN Text Changed to immediately trim and upto 9 digits accept.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSSNTextChanged(object sender, TextChangedEventArgs e)
    {
        RegistrationVM.SSNError = string.Empty;
        // Any edit resets customer validity, so an earlier successful check cannot outlive changed
        // input.
        RegistrationVM.IsValidCustomer = false;
        if (string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            return;
        }

        var ssn = e.NewTextValue.TrimSpecialCharacters();

        // Input longer than nine characters is cut, e.g. "1234567890" becomes "123456789".
        if (ssn.Length > 9)
        {
            ssn = ssn[..9];
        }
        RegistrationVM.SSN = ssn;
        // Validity is read after the assignment, so it judges the truncated value.
        if (!RegistrationVM.IsValidSSN)
        {
            RegistrationVM.SSNError = "Please enter a valid SSN";
        }
        RegistrationVM.AccessibilityNext = "Next";
    }

    /// <summary>
    /// On Birth Year Text Changed to immediately trim and upto 4 digits accept.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnBirthYearTextChanged(object sender, TextChangedEventArgs e)
    {
        RegistrationVM.BirthYearError = string.Empty;
        RegistrationVM.IsValidCustomer = false;
        if (string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            return;
        }

        var birthYear = e.NewTextValue.TrimSpecialCharacters();

        // Keeps at most four characters, e.g. "19845" becomes "1984".
        if (birthYear.Length > 4)
        {
            birthYear = birthYear[..4];
        }
        RegistrationVM.BirthYear = birthYear;
        if (!RegistrationVM.IsValidBirthYear)
        {
            RegistrationVM.BirthYearError = "Please enter a valid Birth Year";
        }
        RegistrationVM.AccessibilityNext = "Next";
    }

    private void OnEmailTextChanged(object sender, TextChangedEventArgs e)
    {
        // Typing only clears state; validation waits until the entry loses focus.
        RegistrationVM.EmailError = string.Empty;
        RegistrationVM.IsEmailAvailableForRegistration = false;
        RegistrationVM.AccessibilityNext = "Next";
    }

    private void OnEmailEntryUnfocused(object sender, FocusEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(RegistrationVM.Email))
        {
            // Empty or whitespace email is skipped on unfocus, so no error appears for an
            // untouched field.
            RegistrationVM.ValidateEmailAddress(RegistrationVM.Email);
        }
    }

    private void OnMobileTextChanged(object sender, TextChangedEventArgs e)
    {
        RegistrationVM.MobileError = string.Empty;
        if (string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            return;
        }

        // The formatted number is written back before validity is checked.
        RegistrationVM.Mobile = e.NewTextValue.ToPhoneNumberFormat();
        if (RegistrationVM.IsValidMobile)
        {
            RegistrationVM.AccessibilityNext = "Next";
        }
        else
        {
            RegistrationVM.MobileError = "Please enter a valid Mobile Number";
        }
    }

    public event EventHandler<TappedEventArgs>? TooltipTapped;

    private void OnSSNInfoTapped(object? sender, TappedEventArgs e)
    {
        TooltipTapped?.Invoke(sender, new TappedEventArgs("We use your Social Security Number or Individual Tax Identification Number to verify you are a customer of Northwind Mutual and identify your policies. All information sent to us is encrypted."));
    }

    private void OnEmailMobileInfoTapped(object? sender, TappedEventArgs e)
    {
        TooltipTapped?.Invoke(sender, new TappedEventArgs("Your email address and mobile phone are used to provide extra security for your account."));
    }
}
