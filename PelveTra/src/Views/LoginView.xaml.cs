/*
 * Code-behind for a login page: sizes the layout from screen height and platform, chains the
 * keyboard return key from username to password to login, and clears error text on typing.
 */
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views
{
    public partial class LoginView : BaseView
    {
        /// <summary>
        /// If the binding context isn't a LoginViewModel, each access makes a fresh instance, so
        /// changes made through it are not kept.
        /// </summary>
        LoginViewModel LoginVM => BindingContext as LoginViewModel ?? new LoginViewModel();

        public LoginView()
        {
            InitializeComponent();
            backgroundImage.HeightRequest = App.ScreenHeight * 0.6;
            // Taller screens (over 700) get larger margins, and non-Android platforms more than
            // Android, e.g. a top margin of 80 versus 40.
            melleliaLogoImage.Margin = DeviceInfo.Platform == DevicePlatform.Android ?
                App.ScreenHeight > 700 ? new(25, 40, 25, 20) : new(25, 20, 25, 00) :
                App.ScreenHeight > 700 ? new(25, 80, 25, 60) : new(25, 40, 25, 00);
            forgotLayout.Padding = App.ScreenHeight > 700 ? new(0, 30, 0, 00) : new(0, 10, 0, 00);
            entryUsername.KeypadReturnKeyTapped += (sender, e) => entryPassword.TextEntry.Focus();
            entryPassword.KeypadReturnKeyTapped += (sender, e) => LoginVM.LoginCommand.Execute(null);
        }

        void OnUsernameEntryTextChanged(object? sender, TextChangedEventArgs e)
        {
            LoginVM.UserNameError = LoginVM.InvalidCredsError = string.Empty;
            LoginVM.AccessbilityCredsError = "Login";
        }

        void OnPasswordEntryTextChanged(object? sender, TextChangedEventArgs e)
        {
            LoginVM.PasswordError = LoginVM.InvalidCredsError = string.Empty;
            LoginVM.AccessbilityCredsError = "Login";
        }

        /// <summary>
        /// Returning true consumes the back press on every platform, so this page is never popped
        /// by it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (LoginVM.IsMFAPopupVisible) LoginVM.IsMFAPopupVisible = false;
                else DependencyProvider.Instance.GetInstance<IPlatformUtilities>().CloseApp();
            }
            return true;
        }
    }
}
