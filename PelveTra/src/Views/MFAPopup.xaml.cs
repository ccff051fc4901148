/*
 * Code-behind for a view that, when the passcode entry text changes, hides the invalid-passcode
 * error on the bound view model and cuts the passcode to six characters.
 */
using System.Diagnostics.CodeAnalysis;
using PelveTra.ViewModels;

namespace PelveTra.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MFAPopup : ContentView
{
    public MFAPopup()
    {
        InitializeComponent();
    }

	#region Methods

    private void OnPasscodeEntryTextChanged(object sender, TextChangedEventArgs e)
    {
        // Clearing the text or binding another context leaves the view model untouched, so the
        // error stays.
        if (string.IsNullOrWhiteSpace(e?.NewTextValue) ||
            BindingContext is not UserAccountBaseViewModel viewModel) 
        {
            return;
        }

        viewModel.IsInvalidPasscodeErrorVisible = false;
        viewModel.AccessibilitySecureCode = "confirm";
        // Typing "1234567" sets Passcode to "123456".
        if (e.NewTextValue.Length > 6)
        {
            viewModel.Passcode = e.NewTextValue.Substring(0,6);
        }
    }

	#endregion
}
