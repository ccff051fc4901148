/*
 * Code-behind for the account picker page: tap handlers log analytics and forward logout or
 * account selection to the page's view model.
 */
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class ChooseAccountView : BaseView
{

    /// <summary>
    /// If BindingContext is not a ChooseAccountViewModel, each access builds a new, unbound
    /// instance.
    /// </summary>
    ChooseAccountViewModel ChooseAccountVM => BindingContext as ChooseAccountViewModel ?? new ChooseAccountViewModel();

    #region Constructor
    public ChooseAccountView()
    {
        InitializeComponent();
    }

    #endregion

    #region Event Handler
    private void OnLogoutTapped(object sender, EventArgs e)
    {
        AnalyticsService.LogEventsToGoogleAnalytics("Logout Tap", "Choose Account Screen", "Choose Account - Logout", 0);
        ChooseAccountVM.Logout(false);
    }

    async void OnUserAccountSelected(object sender, TappedEventArgs e)
    {
        // Taps whose parameter is not a UserAccount are ignored.
        if (e.Parameter is UserAccount userAccount)
        { 
            await ChooseAccountVM.SelectUserAccount(userAccount);
        }
    }
    #endregion
}
