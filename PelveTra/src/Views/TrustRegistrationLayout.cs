/*
 * Code-behind for a trust registration form. It moves focus from the tax id field to the policy
 * number field to the birth year field when the return key is pressed, and from the birth year
 * field it runs the view model's next command. The text-changed handlers copy tax id and birth
 * year input into the view model and set or clear their error messages. Taps on the info icons are
 * passed on through TooltipTapped with fixed help text.
 */
using PelveTra.Controls;
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class TrustRegistrationLayout : ContentView
{
	public CustomEntry? TaxIdEntry => entryTaxId;
	/// <summary>
	/// When BindingContext is not a RegistrationViewModel, each access creates a fresh instance, so
	/// values written through it are lost.
	/// </summary>
	RegistrationViewModel RegistrationVM => BindingContext as RegistrationViewModel ?? new();

	public TrustRegistrationLayout()
	{
		InitializeComponent();

		entryTaxId.KeypadReturnKeyTapped += (sender, e) => entryTrustPolicyNumber.TextEntry.Focus();
		entryTrustPolicyNumber.KeypadReturnKeyTapped += (sender, e) => entryInsuredBirthYear.TextEntry.Focus();
		entryInsuredBirthYear.KeypadReturnKeyTapped += (sender, e) => RegistrationVM.NextCommand.Execute(null);
	}

    void OnTaxIdTextChanged(object? sender, TextChangedEventArgs e)
	{
		RegistrationVM.TaxIdError = String.Empty;
		// Every edit resets IsValidCustomer. If the field is emptied, the handler returns here
		// with the error cleared and TaxId left at its previous value.
		RegistrationVM.IsValidCustomer = false;

		if (String.IsNullOrWhiteSpace(e.NewTextValue))
		{
			return;
		}

		string txt = e.NewTextValue.TrimSpecialCharacters(trimSpaces: true);
		// The cleaned text is capped at nine characters in the view model only; the entry's own
		// text is not rewritten.
		if (txt.Length > 9)
		{
			txt = txt.Substring(0, 9);
		}
		RegistrationVM.TaxId = txt;

		if (RegistrationVM.IsValidTaxId is false)
		{
			RegistrationVM.TaxIdError = "Please enter a valid Tax Id";
		}

		RegistrationVM.AccessibilityNext = "Next";
	}

	void OnInsuredBirthYearTextChanged(object? sender, TextChangedEventArgs e)
	{
		RegistrationVM.InsuredBirthYearError = String.Empty;
		RegistrationVM.IsValidCustomer = false;

		if (String.IsNullOrWhiteSpace(e.NewTextValue))
		{
			return;
		}

		string txt = e.NewTextValue.TrimSpecialCharacters(trimSpaces: true);
		// Same steps as the tax id handler, but capped at four characters.
		if (txt.Length > 4)
		{
			txt = txt.Substring(0, 4);
		}
		RegistrationVM.InsuredBirthYear = txt;

		if (RegistrationVM.IsValidInsuredBirthYear is false)
		{
			RegistrationVM.InsuredBirthYearError = "Please enter a valid Birth Year";
		}

		RegistrationVM.AccessibilityNext = "Next";
	}

	/// <summary>
	/// Raised with the original sender, with the help text carried as the TappedEventArgs
	/// parameter.
	/// </summary>
	public event EventHandler<TappedEventArgs>? TooltipTapped;

	void OnTrustPolicyNumberInfoTapped(object? sender, TappedEventArgs e)
	{
		TooltipTapped?.Invoke(sender, new TappedEventArgs("Please pick one of the policies associated with the Trust/Corporation."));
	}

	void OnInsuredBirthYearInfoTapped(object? sender, TappedEventArgs e)
	{
		TooltipTapped?.Invoke(sender, new TappedEventArgs("The Insured Year of Birth must be associated with the Policy Number entered above."));
	}
}
