/*
 * Form view where the Return key moves focus from email to home phone to mobile phone, and text
 * handlers clear stale error text, reformat phone input and flag it when the trimmed text won't
 * parse as a decimal.
 */
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.Views;

public partial class AuthorizingSignatureStep : ContentView
{
	public AuthorizingSignatureStep()
	{
		InitializeComponent();

		entryEmail.KeypadReturnKeyTapped += (sender, e) => entryHomePhone.TextEntry.Focus();
		entryHomePhone.KeypadReturnKeyTapped += (sender, e) => entryMobilePhone.TextEntry.Focus();
	}


	void OnEmailEntryTextChanged(object sender, TextChangedEventArgs e)
	{
		if (sender is CustomEntry entry)
		{
			entry.ErrorText = string.Empty;
		}
	}

	void OnPhoneEntryTextChanged(object sender, TextChangedEventArgs e)
	{
		if(sender is not CustomEntry entry || e is null)
		{
			return;
		}

		entry.ErrorText = string.Empty;

		// Empty or whitespace input stops here with the error already cleared.
		if(string.IsNullOrWhiteSpace(e.NewTextValue))
		{
			return;
		}

		// Formatting runs before validation, so the check sees the text as displayed.
		entry.EntryText = e.NewTextValue.ToPhoneNumberFormat();

		var valueToConfirm = entry.EntryText.TrimSpecialCharacters();

		// Only whether the text parses matters; the parsed value is discarded.
		if (!decimal.TryParse(valueToConfirm, out _))
		{
			entry.ErrorText = "Please enter a valid Phone Number";
		}
	}
}
