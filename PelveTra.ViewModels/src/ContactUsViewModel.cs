/*
 * Fills the Contact Us page. Init sets the header and back button and shows the agent card. It
 * then fetches TPA details onto the current customer only when the customer has none, and shows
 * the TPA card after that. OnAppearing records the current page and logs the screen; the message
 * command opens the send-email page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Service hours, and calling or writing to the company, the servicing agent or the TPA.
    /// </summary>
    public class ContactUsViewModel : BaseViewModel
    {
        #region Overridable Methods
        /// <summary>
        /// Fills the agent card and the TPA card (loading the TPA details when home has not).
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeader = "Contact Us";
                PageHeaderLeftButton = "navigate_back_icon.png";

                SetAgentCardVisibility(PageName.ContactUsView);

                var customer = BusinessFacade.Instance.CurrentCustomer;
                // A null list means the details are not loaded. A failed fetch leaves the list
                // null, so the next visit tries again.
                if (customer != null && customer.TPAAgentCardList == null)
                {
                    var response = await CustomerManagerHandler.GetTPADetails();
                    if (response != null && response.IsSuccess)
                    {
                        customer.TPAAgentCardList = response.Result?.TPAResponseArray;
                    }
                }
                // Runs after the fetch so the card sees the loaded list. It also runs when the
                // fetch fails or there is no customer.
                SetTPAAgentCardVisibility(PageName.ContactUsView);
            }
            catch (Exception ex)
            {
                // Init is async void, so an exception not caught here would not reach any caller.
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ContactUsView;
            AnalyticsService.LogScreenToGoogleAnalytics("Contact Us");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand onMessageClickCommand;
        /// <summary>
        /// Opens the message page.
        /// </summary>
        public ICommand OnMessageClickCommand => onMessageClickCommand ??= new Command(async () =>
        {
            // Ignores taps while the navigator reports busy.
            if (Navigator.IsBusy) return;
            AnalyticsService.LogEventsToGoogleAnalytics("Message", "Contact Us", "Contact Us - Message");
            await Navigator.NavigateTo(PageName.SendEmailView);
        });
        #endregion Commands
    }
}
