/*
 * Validates the email and mobile fields of a contact-verification view, clearing errors as the
 * user types and writing error text to the view model when a field loses focus. The Return key
 * moves focus from email to mobile, and from mobile runs the verify command unless logins outside
 * allowed countries are permitted.
 */
using PelveTra.Controls;
using PelveTra.Utilities;
using PelveTra.ViewModels;
using System.Text.RegularExpressions;
namespace PelveTra.Views;

public partial class ContactVerificationPopup : ContentView
{
    /// <summary>
    /// When BindingContext is not a LoginViewModel, every access builds a fresh instance, so values
    /// set through it go nowhere shared.
    /// </summary>
    LoginViewModel LoginVM => BindingContext as LoginViewModel ?? new LoginViewModel();
    public ContactVerificationPopup()
    {
        InitializeComponent();
        entryEmail.KeypadReturnKeyTapped += (sender, e) => entryMobile.TextEntry.Focus();
        // Read once at construction, so later changes to the flag never add or remove this
        // handler.
        if (!LoginVM.IsLoginOutsideAllowedCountries)
        {
            entryMobile.KeypadReturnKeyTapped += (sender, e) => LoginVM.VerifyContactsCommand.Execute(null);
        }
    }

    void OnEmailTextChanged(object sender, TextChangedEventArgs e)
    {
        entryEmail.ErrorText = string.Empty;
    }

    void OnEmailEntryUnfocused(object sender, FocusEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(LoginVM.EmailId)) return;
        // Top-level domain parts must be 2 or more word characters each.
        string pattern = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$";
        LoginVM.EmailError = Regex.IsMatch(LoginVM.EmailId, pattern) ? string.Empty : "Please enter a valid Email ID";
    }

    void OnMobileTextChanged(object sender, TextChangedEventArgs e)
    {
        LoginVM.MobileError = string.Empty;
        if (string.IsNullOrWhiteSpace(e.NewTextValue)) return;
        var newText = e.NewTextValue.TrimSpecialCharacters();
        // Digits are checked on the trimmed text, but the untrimmed text is what gets formatted.
        if (newText.ToCharArray().All(c => char.IsDigit(c)))
        {
            entryMobile.EntryText = e.NewTextValue.ToPhoneNumberFormat();
        }
        else
        {
            LoginVM.MobileError = "Please enter a valid Mobile Number";
        }
    }

    void OnMobileEntryUnfocused(object sender, FocusEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(LoginVM.MobileNumber))
        {
            // Only a length of exactly 12 characters, counted on the stored text including any
            // formatting characters, clears the error.
            LoginVM.MobileError = LoginVM.MobileNumber.Length == 12 ? string.Empty : "Please enter a valid Mobile Number";
        }
    }
}
