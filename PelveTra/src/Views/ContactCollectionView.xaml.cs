/*
 * Wires a contact form to its view model: the email field's return key moves focus to mobile, and
 * the mobile field's return key submits. Email errors are cleared while typing and set only on
 * losing focus, while mobile text is reformatted and checked on every change.
 */
namespace PelveTra.Views;

using PelveTra.ViewModels;
using PelveTra.Utilities;

public partial class ContactCollectionView : BaseView
{
    /// <summary>
    /// Falls back to a new view model when the binding context is not one, so handlers never
    /// dereference null.
    /// </summary>
    ContactCollectionViewModel ContactCollectionVM => BindingContext as ContactCollectionViewModel ?? new();

    public ContactCollectionView()
    {
        InitializeComponent();

        backgroundImage.HeightRequest = App.ScreenHeight * 0.6;

        entryEmail.KeypadReturnKeyTapped += (sender, e) =>
        {
            entryMobile.TextEntry.Focus();
        };

        entryMobile.KeypadReturnKeyTapped += (sender, e) =>
        {
            ContactCollectionVM.CloseCommand.Execute("SUBMIT");
        };
    }

    void OnEmailTextChanged(object sender, TextChangedEventArgs e)
    {
        ContactCollectionVM.EmailError = string.Empty;
    }

    void OnEmailEntryUnfocused(object sender, FocusEventArgs e)
    {
        // Blank input shows no error; only non-empty invalid addresses do.
        if (!string.IsNullOrWhiteSpace(ContactCollectionVM.Email) && !ContactCollectionVM.IsValidEmail)
        {
            ContactCollectionVM.EmailError = "Please enter a valid Email ID";
        }
    }

    void OnMobileTextChanged(object sender, TextChangedEventArgs e)
    {
        ContactCollectionVM.MobileError = string.Empty;
        if (string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            return;
        }

        // Writes the formatted number back into the field before the view model's validity is
        // read.
        entryMobile.EntryText = e.NewTextValue.ToPhoneNumberFormat();
        if (!ContactCollectionVM.IsValidMobile)
        {
            ContactCollectionVM.MobileError = "Please enter a valid Mobile Number";
        }
    }

    /// <summary>
    /// Returning true swallows the hardware back press, so the page stays open.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }
}
