using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Welcome page of a first run: register, or go to the login page. It is the navigation root
    /// while it shows, so back never leaves it.
    /// </summary>
    public class FirstTimeLandingViewModel : BaseViewModel
    {
        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.FirstTimeLandingView;
            AnalyticsService.LogScreenToGoogleAnalytics("First Time Landing");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand registerCommand;
        public ICommand RegisterCommand => registerCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            AnalyticsService.LogEventsToGoogleAnalytics("Register", "First Time Landing", "Landing - Register");
            await Navigator.NavigateTo(PageName.RegistrationView);
        });

        private ICommand navigateToLoginCommand;
        public ICommand NavigateToLoginCommand => navigateToLoginCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            AnalyticsService.LogEventsToGoogleAnalytics("Login", "First Time Landing", "Landing - Login");
            await Navigator.NavigateTo(PageName.LoginView);
        });
        #endregion Commands
    }
}
