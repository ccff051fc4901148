/*
 * Shows one inbox message and lets the user delete it. Init takes the message from the first
 * navigation argument and sets the header. If the message is unread, it asks InboxHandler to mark
 * it read and updates the local flag only once the server succeeds. The delete command sends a
 * Delete update for that message's QueueId and goes back on success. Errors show the
 * session-timeout or generic error state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Shows one inbox message, marking it read, and deletes it. Arg: the InboxMessageInfo.
    /// </summary>
    public class InboxNotificationViewModel : BaseViewModel
    {
        #region Private Members
        private InboxMessageInfo inboxNotification;
        #endregion Private Members

        #region Properties
        public InboxMessageInfo InboxNotification { get => inboxNotification; set { inboxNotification = value; OnPropertyChanged(nameof(InboxNotification)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// This is async void, so the catch block logs any failure because the caller cannot
        /// observe it. If the argument is missing or is not an InboxMessageInfo, InboxNotification
        /// stays null and the page shows nothing.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeader = "Inbox";
                PageHeaderLeftButton = "navigate_back_icon.png";
                if (!args.HasValidItem(true) || args[0] is not InboxMessageInfo message)
                {
                    return;
                }

                InboxNotification = message;
                // An already-read message needs no server call.
                if (message.IsRead)
                {
                    return;
                }

                var response = await InboxHandler.UpdateInboxNotifications(new List<string> { message.QueueId }, InboxUpdateMode.Read);
                if (response != null && response.IsSuccess)
                {
                    // The local flag changes only after the server succeeds, so a failed update
                    // leaves the message unread and it is sent again on the next open.
                    message.IsRead = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.InboxNotificationView;
            AnalyticsService.LogScreenToGoogleAnalytics("Inbox Message");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand deleteNotificationCommand;
        public ICommand DeleteNotificationCommand => deleteNotificationCommand ??= new Command(async () => await ExecuteDeleteNotificationCommand());

        private async Task ExecuteDeleteNotificationCommand()
        {
            // If Init found no message, there is nothing to delete.
            if (InboxNotification == null || Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                var response = await InboxHandler.UpdateInboxNotifications(new List<string> { InboxNotification.QueueId }, InboxUpdateMode.Delete);
                if (response == null || !response.IsSuccess)
                {
                    if (response?.ErrorMessage == SESSION_TIMEOUT)
                    {
                        DisplayAuthenticationError = true;
                    }
                    else
                    {
                        ErrorMessage = response?.ErrorMessage;
                        DisplayError = true;
                    }
                    return;
                }

                // The busy flag is cleared before going back, and finally clears it again whether
                // or not navigation succeeds.
                Navigator.IsBusy = false;
                // NavigateBack may return null, so the task is awaited only when one exists.
                var task = Navigator.NavigateBack();
                if (task != null)
                {
                    await task;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion Commands
    }
}
