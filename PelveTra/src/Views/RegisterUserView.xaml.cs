/*
 * Code-behind for a registration screen that sizes the background, chains the return key from the
 * username field to the password field and then to the view model's next command, and cleans typed
 * usernames before storing them on the bound view model. Validation runs only when the username
 * field loses focus.
 */
using PelveTra.Views;
using PelveTra.Utilities;
using Microsoft.Maui.Layouts;

namespace PelveTra.Views
{
    public partial class RegisterUserView : BaseView
    {
        /// <summary>
        /// Each access returns a new view model when BindingContext is not a RegisterUserViewModel.
        /// </summary>
        private ViewModels.RegisterUserViewModel RegisterUserVM => BindingContext as ViewModels.RegisterUserViewModel ?? new ViewModels.RegisterUserViewModel();

        public RegisterUserView()
        {
            InitializeComponent();
            backgroundImage.HeightRequest = App.ScreenHeight * 0.6;

            entryUsername.KeypadReturnKeyTapped += (sender, e) => newPasswordLayout.NewPasswordEntry.TextEntry.Focus();
            newPasswordLayout.ConfirmPasswordReturnKeyTapped += (sender, e) => RegisterUserVM.NextCommand.Execute(null);
        }

        private void UsernameTextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit clears earlier validation results, and blank input stops here and leaves
            // Username unchanged.
            RegisterUserVM.UsernameError = string.Empty;
            RegisterUserVM.IsUsernameAccepted = false;
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
                return;
            
            var trimmedText = e.NewTextValue.TrimSpecialCharacters(true, false);
            // Caps at the tooltip's 15-character maximum, so an 18-character entry keeps its first
            // 15.
            if (trimmedText.Length > 15)
                trimmedText = trimmedText.Substring(0, 15);

            RegisterUserVM.Username = trimmedText;
            RegisterUserVM.AccessibilityNext = "Next";
        }

        private void OnUsernameEntryUnfocused(object sender, EventArgs e)
        {
            RegisterUserVM.ValidateUsernameCommand.Execute(null);
        }
        private void OnUsernameInfoIconTapped(object sender, TappedEventArgs e)
        {
            DisplayTooltip(scrollView, (View)sender, "Your username must have 6 to 15 characters and begin with a letter. Special characters are not allowed.");
        }
    }
}
