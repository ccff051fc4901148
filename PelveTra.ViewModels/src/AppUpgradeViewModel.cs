/*
 * Shows the store-update prompt. Init reads from the business facade whether the update is
 * mandatory, fetches the app configuration for the store version and builds the title and message.
 * IsAppUpgradeMandatory drives both the message wording and whether Skip is offered. Update logs
 * the tap and opens the platform's store page. Skip, and the header's back button routed to it,
 * save the skip time under UPGRADE_SKIPPED_TIME and go back one page, but do nothing while the
 * update is mandatory or a navigation is under way.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Tells the user a new version is in the store. Update opens the store; Skip, offered unless
    /// the update is mandatory, hides the prompt for 24 hours.
    /// </summary>
    public class AppUpgradeViewModel : BaseViewModel
    {
        #region Constants
        /// <summary>
        /// Configuration key under which Skip saves the local time of the skip, as text.
        /// </summary>
        private const string UPGRADE_SKIPPED_TIME = "UPGRADE_SKIPPED_TIME";
        #endregion Constants

        #region Private Members
        private bool isAppUpgradeMandatory;
        private string upgradeTitle;
        private string upgradeMessage;
        private string appStoreVersion;
        #endregion Private Members

        #region Properties
        /// <summary>
        /// IsSkipVisible is raised as well because it is computed from this property and has no
        /// setter of its own to notify the view.
        /// </summary>
        public bool IsAppUpgradeMandatory { get => isAppUpgradeMandatory; set { isAppUpgradeMandatory = value; OnPropertyChanged(nameof(IsAppUpgradeMandatory)); OnPropertyChanged(nameof(IsSkipVisible)); } }
        public bool IsSkipVisible => !IsAppUpgradeMandatory;
        public string UpgradeTitle { get => upgradeTitle; set { upgradeTitle = value; OnPropertyChanged(nameof(UpgradeTitle)); } }
        public string UpgradeMessage { get => upgradeMessage; set { upgradeMessage = value; OnPropertyChanged(nameof(UpgradeMessage)); } }
        public string AppStoreVersion { get => appStoreVersion; set { appStoreVersion = value; OnPropertyChanged(nameof(AppStoreVersion)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// async void, so whoever calls Init can't await it: the title and message fill in after it
        /// returns, and the bindings pick them up through PropertyChanged.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                // Both header buttons are hidden, so the page can only be left through Update or
                // Skip.
                IsPageHeaderLeftButtonVisible = IsPageHeaderRightButtonVisible = false;

                // IsNewVersionAvailable has stored whether this version is mandatory.
                IsAppUpgradeMandatory = BusinessFacade.Instance.IsAppUpdateMandatory;
                // If this call throws, the catch logs it and the title and message stay unset.
                var configuration = await ConfigurationHandler.GetCustomerAppMobileConfiguration();
                AppStoreVersion = configuration?.VersionInfo?.AppStoreVersion;

                UpgradeTitle = "Update Available";
                // Example: a mandatory update with store version 5.2 gives "A new version (5.2) of
                // the app is required. Please update to continue."; a blank version drops the
                // parenthesis.
                UpgradeMessage = IsAppUpgradeMandatory
                    ? $"A new version{(string.IsNullOrWhiteSpace(AppStoreVersion) ? string.Empty : " (" + AppStoreVersion + ")")} of the app is required. Please update to continue."
                    : $"A new version{(string.IsNullOrWhiteSpace(AppStoreVersion) ? string.Empty : " (" + AppStoreVersion + ")")} of the app is available. Update now for the latest features.";
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.AppUpgradeView;
            AnalyticsService.LogScreenToGoogleAnalytics("App Upgrade");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand updateCommand;
        public ICommand UpdateCommand => updateCommand ??= new Command(async () =>
        {
            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Update", "App Upgrade", "App Upgrade - Update");
                // iOS opens the App Store listing; every other platform gets the Google Play
                // listing.
                await Launcher.OpenAsync(DeviceInfo.Platform == DevicePlatform.iOS
                    ? "https://itunes.apple.com/ca/app/idYOUR_APP_STORE_ID?mt=8"
                    : "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        });

        private ICommand skipCommand;
        public ICommand SkipCommand => skipCommand ??= new Command(async () => await ExecuteSkipCommand());

        private async Task ExecuteSkipCommand()
        {
            // A mandatory update makes Skip a no-op, and through ExecuteLeftNavigationCommand the
            // header back button as well.
            if (IsAppUpgradeMandatory || Navigator.IsBusy)
            {
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Skip", "App Upgrade", "App Upgrade - Skip");
            ConfigurationHandler.SaveConfigurationItem(UPGRADE_SKIPPED_TIME, DateTime.Now.ToString());
            // NavigateBack may return null, so it is awaited only when a task comes back.
            var task = Navigator.NavigateBack();
            if (task != null)
            {
                await task;
            }
        }

        /// <summary>
        /// The header's back goes the same way as Skip, and nowhere when the update is mandatory.
        /// </summary>
        protected override Task ExecuteLeftNavigationCommand() => ExecuteSkipCommand();
        #endregion Commands
    }
}
