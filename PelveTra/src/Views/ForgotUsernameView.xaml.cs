namespace PelveTra.Views;
using System.ComponentModel;
using PelveTra.ViewModels;
using PelveTra.Controls;
using Microsoft.Maui.Controls;

public partial class ForgotUsernameView : BaseView
{
    /// <summary>
    /// View model for the Forgot Username view.
    /// </summary>
    private ForgotUsernameViewModel ForgotUsernameVM => BindingContext as ForgotUsernameViewModel ?? new ForgotUsernameViewModel();

    public ForgotUsernameView()
    {		
        // InitializeComponent must run first so that backgroundImage and the entries exist before
        // they are used below.
        InitializeComponent();
        
        // Set the height of the background image to 60% of the screen height.
        backgroundImage.HeightRequest = App.ScreenHeight * 0.6;

        // Fire the next action when the return keyboard button is used for the email entry.
        entryEmail.KeypadReturnKeyTapped += (s, e) =>
        {
            // Return on the email entry moves focus to the last name entry without validating,
            // matching its Next return key type.
            entryLastname.TextEntry.Focus();
        };

        // Run validation & send email when the return keyboard button is used for the text entry.
        entryLastname.KeypadReturnKeyTapped += (s, e) =>
        {
            // Runs the same command as the Validate & Send Email button, so pressing Go on the
            // last name entry behaves like tapping that button.
            ForgotUsernameVM.ValidateAndSendEmailCommand.Execute(null);
        };
    }

    /// <summary>
    /// Initialize controls.
    /// </summary>
    public override void InitializeControls()
    {
        base.InitializeControls();
        // Focus is moved only when an error property changes to a non-blank value; clearing an
        // error to empty leaves focus where it is.
        CurrentViewModel.PropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// Handle the property changed event in the view model.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">The event arguments.</param>
    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // If an error has been detected, set the focus to the applicable entry.
        if ((e.PropertyName == "EmailError") && (!string.IsNullOrWhiteSpace(ForgotUsernameVM.EmailError)))
        {
            entryEmail.TextEntry.Focus();
        }
        
        // If an error has been detected, set the focus to the applicable entry.
        if ((e.PropertyName == "LastNameError") && (!string.IsNullOrWhiteSpace(ForgotUsernameVM.LastNameError)))
        {
            entryLastname.TextEntry.Focus();
        }
    }

    /// <summary>
    /// Clear entry error when the email entry field text changes.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">The text changed event arguments.</param>
    private void OnEmailTextChanged(object sender, TextChangedEventArgs e)
    {
        // Update accessibility description. 
        ForgotUsernameVM.AccessibilityForgotUsername = "validate and send code";

        // Editing the email clears only its own error, so a last name error stays visible until
        // that entry is edited.
        ForgotUsernameVM.EmailError = string.Empty;
    }

    /// <summary>
    /// Clear entry error when the text entry field text changes.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">The text changed event arguments.</param>
    private void OnLastnameTextChanged(object sender, TextChangedEventArgs e)
    {
        // Update accessibility description. 
        ForgotUsernameVM.AccessibilityForgotUsername = "validate and send code";

        // Editing the last name clears only its own error, so an email error stays visible until
        // that entry is edited.
        ForgotUsernameVM.LastNameError = string.Empty;
    }
}
