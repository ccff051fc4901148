/*
 * Exposes the user's accounts from the business facade, records the current page and screen view
 * when shown, and on a selection loads that account and then opens its landing page.
 * Navigator.IsBusy serves as a shared guard, so selections made during a load are ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Lets a user with several accounts pick the one to use, after login or from the app menu's
    /// Switch Account; the account's landing page follows.
    /// </summary>
    public class ChooseAccountViewModel : BaseViewModel
    {
        #region Private Members
        private List<UserAccount> userAccountList;
        #endregion Private Members

        #region Properties
        public List<UserAccount> UserAccountList { get => userAccountList; set { userAccountList = value; OnPropertyChanged(nameof(UserAccountList)); } }
        #endregion Properties

        #region Overridable Methods
        public override void Init(params object[] args)
        {
            base.Init(args);
            // Takes the facade's list as it stands at Init; any later reassignment on the facade
            // is not seen here.
            UserAccountList = BusinessFacade.Instance.UserAccountList;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ChooseAccountView;
            AnalyticsService.LogScreenToGoogleAnalytics("Choose Account");
        }
        #endregion Overridable Methods

        #region Account Methods
        /// <summary>
        /// Loads the chosen account and opens its landing page.
        /// </summary>
        public async Task SelectUserAccount(UserAccount userAccount)
        {
            // Returns before the analytics event, so ignored taps are not logged.
            if (userAccount == null || Navigator.IsBusy)
            {
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Account Selected", "Choose Account Screen", "Choose Account - Account");
            Navigator.IsBusy = IsLoading = true;
            try
            {
                // On a false result the finally block still clears both flags.
                if (!await LoadUserAccount(userAccount))
                {
                    return;
                }

                // IsLoading stays true through navigation, until the finally block.
                Navigator.IsBusy = false;
                await NavigateToUserAccountLanding();
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so the returned task always completes
                // normally.
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion Account Methods
    }
}
