using System;
using System.Linq;
using System.Threading.Tasks;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// The splash page, the app's first root: reads the configuration, the user-activity catalogue
    /// and the allowed-country check, then opens the first-time landing page (before the first
    /// login on this device) or the login page, drops the splash and checks for a new version.
    /// </summary>
    public class LaunchScreenViewModel : BaseViewModel
    {
        #region Constants
        private const string LAST_CREDS_LOGIN_DATE = "LAST_CREDS_LOGIN_DATE";
        #endregion Constants

        #region Overridable Methods
        /// <summary>
        /// async void: runs after the page is built; every step is caught and logged so the
        /// routing always happens.
        /// </summary>
        public override async void Init(params object[] args)
        {
            base.Init(args);

            // Yields first, so the app has set this page as its root before anything navigates.
            await Task.Delay(10);

            await LoadStartupData();
            await NavigateToFirstPage();
        }
        #endregion Overridable Methods

        #region Startup Methods
        private async Task LoadStartupData()
        {
            try
            {
                await ConfigurationHandler.GetCustomerAppMasterConfiguration(true);
                await ConfigurationHandler.GetCustomerAppMobileConfiguration();

                if (await ConfigurationHandler.IsUserActivityTrackingEnabled())
                {
                    await UAEventsLogHandler.StoreUAEventsMasterData();
                }

                BusinessFacade.Instance.IsLoginInsideAllowedCountries = await AuthenticationHandler.IsLoginInsideAllowedCountries();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// No credential login on this device yet (a new install, or after the account was
        /// deleted) means a first run.
        /// </summary>
        private async Task NavigateToFirstPage()
        {
            try
            {
                var isFirstRun = string.IsNullOrWhiteSpace(ConfigurationHandler.GetConfigurationItemValue(LAST_CREDS_LOGIN_DATE));
                var firstPage = isFirstRun ? PageName.FirstTimeLandingView : PageName.LoginView;

                await Navigator.NavigateTo(firstPage);
                // ResetRootView keeps the page that CurrentPage names as the new root, so it is set
                // here rather than waiting for the page's appearing.
                Navigator.CurrentPage = firstPage;
                Navigator.ResetRootView();

                if (await CheckForAppUpgrade(false) || isFirstRun)
                {
                    return;
                }

                // Like App.OnResume: with no upgrade to show, the login page offers fingerprint
                // login.
                var loginViewModel = Navigator.Navigation.NavigationStack.LastOrDefault()?.BindingContext as LoginViewModel;
                if (loginViewModel != null)
                {
                    await loginViewModel.CheckBiometricsAuthentication();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        #endregion Startup Methods
    }
}
