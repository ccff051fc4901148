using PelveTra.Utilities;

namespace PelveTra.Views;

/// <summary>
/// Represents view in which user lands after the successful verification done through OTP, in this user
/// enters email address, mobile number and accepts policy to register and activate the account.
/// </summary>
public partial class RegistrationContactsView : BaseView
{
    /// <summary>
    /// When BindingContext is not a RegistrationContactsViewModel, each access creates a new,
    /// unbound instance, so values written through it never reach the page.
    /// </summary>
    private ViewModels.RegistrationContactsViewModel RegistrationContactsVM => BindingContext as ViewModels.RegistrationContactsViewModel ?? new ViewModels.RegistrationContactsViewModel();

    /// <summary>
    /// The registration contacts view which assigns a default expanded height to the background image to pan entire image
    /// if the screen is not in expanded state. If the bgrd is not resized and loaded, it would be clipped.
    /// Moves the focus to the next entry control or runs the next command when the return key is tapped.
    /// </summary>
    public RegistrationContactsView()
    {
        InitializeComponent();
        // The image is sized from the screen height, not from the layout, so it keeps its height
        // while the content above it scrolls.
        backgroundImage.HeightRequest = App.ScreenHeight * 0.6;
        entryEmail!.KeypadReturnKeyTapped += (_, _) => entryMobile!.TextEntry.Focus();
        // The return key on the last field runs Next directly, so tapping the button is not
        // needed.
        entryMobile!.KeypadReturnKeyTapped += (_, _) => RegistrationContactsVM.NextCommand.Execute(null);
    }

    /// <summary>
    /// Clears the email error message and resets the email state when the email text changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">A <see cref="TextChangedEventArgs"/> that contains the event data.</param>
    void OnEmailTextChanged(object sender, TextChangedEventArgs e)
    {
        RegistrationContactsVM.EmailError = string.Empty;
        // Any edit drops the accepted state, so the email has to pass validation again before it
        // shows as accepted.
        RegistrationContactsVM.IsEmailAvailableForRegistration = false;
        RegistrationContactsVM.AccessibilityNext = "Next";
    }

    /// <summary>
    /// When entry got unfocused, text entry will be applied with validation to check whether the value entered in the control is email format or not
    /// If not valid Emai message will be shown.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">A <see cref="FocusEventArgs"/> that contains the event data.</param>
    void OnEmailEntryUnfocused(object sender, FocusEventArgs e)
    {
        // An empty email is not validated when focus leaves, so no error appears until some text
        // has been typed.
        if (!string.IsNullOrWhiteSpace(RegistrationContactsVM.EmailId))
        {
            RegistrationContactsVM.ValidateEmailAddress(RegistrationContactsVM.EmailId);
        }
    }

    /// <summary>
    /// The text entered in the mobile number entry was validated for its acceptance every time it was modified.
    /// The number entered was formatted with the mobile phone format 
    /// to display visually. If the number does not match the standard a message will be shown.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">A <see cref="TextChangedEventArgs"/> that contains the event data.</param>
    void OnMobileTextChanged(object sender, TextChangedEventArgs e)
    {
        RegistrationContactsVM.MobileError = string.Empty;
        // When the field is cleared, only the error is reset and the earlier MobileNumber value
        // stays as it was.
        if (string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            return;
        }

        // The formatted text is written back through the two-way binding, which can raise this
        // handler again with text that is already formatted.
        RegistrationContactsVM.MobileNumber = e.NewTextValue.ToPhoneNumberFormat();
        if (RegistrationContactsVM.IsValidMobile)
        {
            RegistrationContactsVM.AccessibilityNext = "Next";
        }
        else
        {
            RegistrationContactsVM.MobileError = "Please enter a valid Mobile Number";
        }
    }

    /// <summary>
    /// When entry is not in focus the validation of entry for its standard formatted length was done.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">A <see cref="FocusEventArgs"/> that contains the event data.</param>
    void OnMobileEntryUnfocused(object sender, FocusEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(RegistrationContactsVM.MobileNumber))
        {
            // Length 12 is the formatted length, with separators included, so ten digits written
            // as "555-123-4567" give 12. The entry shows as accepted only when that length and
            // IsValidMobile both hold.
            RegistrationContactsVM.IsValidMobileNumber = RegistrationContactsVM.MobileNumber.Length == 12 && RegistrationContactsVM.IsValidMobile;
        }
    }

    /// <summary>
    /// Contact informational tooltip will be made visible when clicked on the info icon of the entry. 
    /// It allows to highlight informational messages
    /// </summary>
    /// <param name="sender">The object referring to the current sender.</param>
    /// <param name="e">A <see cref="TappedEventArgs"/> that contains the event data.</param>
    void OnEmailMobileInfoTapped(object sender, TappedEventArgs e)
    {
        DisplayTooltip(scrollView, (Image)sender, "Your email address and mobile phone are used to provide extra security for your account.");
    }
}
