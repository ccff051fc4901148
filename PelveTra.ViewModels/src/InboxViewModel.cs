/*
 * Shows the inbox messages, lets the user choose the date order, and applies read or delete to the
 * checked messages. Init sets the page visuals and two sort options with newest first selected.
 * OnAppearing reloads the list each time. Every change of list contents or order goes through
 * ShowMessages, which sorts by NotificationDate, replaces NotificationList and sets the
 * empty-state flags. Bulk updates send every selected QueueId in one InboxHandler request and then
 * update the items in memory rather than reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Lists the policy messages of the inbox (newest first, or as sorted), marks the selected
    /// ones read, deletes them and opens one.
    /// </summary>
    public class InboxViewModel : BaseViewModel
    {
        #region Constants
        private const string NEWEST_FIRST = "Newest First";
        private const string OLDEST_FIRST = "Oldest First";
        #endregion Constants

        #region Private Members
        private bool hasNoRecords;
        private bool isEditMode;
        private bool isNotificationLayoutVisible;
        /// <summary>
        /// The list starts empty rather than null, so selection and sorting work before the first
        /// load finishes.
        /// </summary>
        private List<InboxMessageInfo> notificationList = new List<InboxMessageInfo>();
        private List<DateSort> sortingList;
        #endregion Private Members

        #region Properties
        public bool HasNoRecords { get => hasNoRecords; set { hasNoRecords = value; OnPropertyChanged(nameof(HasNoRecords)); } }
        /// <summary>
        /// Set by the view while messages are being selected; each message shows its check box.
        /// </summary>
        public bool IsEditMode { get => isEditMode; set { isEditMode = value; OnPropertyChanged(nameof(IsEditMode)); } }
        public bool IsNotificationLayoutVisible { get => isNotificationLayoutVisible; set { isNotificationLayoutVisible = value; OnPropertyChanged(nameof(IsNotificationLayoutVisible)); } }
        public List<InboxMessageInfo> NotificationList { get => notificationList; set { notificationList = value; OnPropertyChanged(nameof(NotificationList)); } }
        public List<DateSort> SortingList { get => sortingList; set { sortingList = value; OnPropertyChanged(nameof(SortingList)); } }
        #endregion Properties

        #region Overridable Methods
        public override void Init(params object[] args)
        {
            base.Init(args);
            PageHeader = "Inbox";
            InboxImage = "inbox_white.png";
            InboxColor = Color.FromArgb("#FFFFFF");
            AccessbilityInbox = "Inbox link selected 3 of 3";
            EmptyDataImage = "inbox_empty.png";
            EmptyDataText = "No Messages";
            EmptyDataSubText = "You have no messages in your inbox.";
            SortingList = new List<DateSort>
            {
                new DateSort { Name = NEWEST_FIRST, IsSelected = true },
                new DateSort { Name = OLDEST_FIRST }
            };
        }

        /// <summary>
        /// The list is read each time the page shows, so a message read or deleted on its own page
        /// is up to date here.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.InboxView;
            AnalyticsService.LogScreenToGoogleAnalytics("Inbox");
            // This is async void; LoadInbox catches its own errors, so a failed load leaves the
            // previous list and just clears IsLoading.
            await LoadInbox();
        }
        #endregion Overridable Methods

        #region Inbox Methods
        private async Task LoadInbox()
        {
            IsLoading = true;
            try
            {
                // A null result is treated as an empty inbox, which shows the "No Messages" state.
                var messages = await InboxHandler.GetInboxNotifications() ?? new List<InboxMessageInfo>();
                ShowMessages(messages);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void ShowMessages(IEnumerable<InboxMessageInfo> messages)
        {
            // If no option is selected or the list of options is null, the order falls back to
            // newest first. Choosing "Oldest First" sorts in ascending NotificationDate order.
            var isOldestFirst = SortingList?.FirstOrDefault(s => s.IsSelected)?.Name == OLDEST_FIRST;
            // ToList builds a new list each time, so assigning it raises the property change and
            // the view rebinds.
            NotificationList = (isOldestFirst ? messages.OrderBy(m => m.NotificationDate) : messages.OrderByDescending(m => m.NotificationDate)).ToList();
            HasNoRecords = !NotificationList.Any();
            // The list layout and the empty state are always opposite to each other.
            IsNotificationLayoutVisible = !HasNoRecords;
        }

        /// <summary>
        /// Deletes the selected messages.
        /// </summary>
        public async void DeleteMessages()
        {
            await UpdateSelectedMessages(InboxUpdateMode.Delete);
        }

        /// <summary>
        /// Marks the selected messages read.
        /// </summary>
        public async void MarkMessagesAsRead()
        {
            await UpdateSelectedMessages(InboxUpdateMode.Read);
        }

        private async Task UpdateSelectedMessages(InboxUpdateMode mode)
        {
            var selected = NotificationList.Where(item => item.IsSelected).ToList();
            // With nothing checked, or while another request runs, the call does nothing.
            if (!selected.Any() || Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                var response = await InboxHandler.UpdateInboxNotifications(selected.Select(item => item.QueueId).ToList(), mode);
                // On failure nothing local changes, so the same messages stay checked for another
                // try.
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

                // Both modes clear the check box and mark the message read; for Delete the items
                // are dropped by the call below anyway.
                selected.ForEach(item =>
                {
                    item.IsSelected = false;
                    item.IsRead = true;
                });
                IsEditMode = false;
                // Edit mode ends on the page and on every item, so no check boxes remain.
                NotificationList.ForEach(item => item.IsEditMode = false);
                // For example, with five messages and two deleted, three are shown again in the
                // current sort order; deleting all five sets HasNoRecords.
                ShowMessages(mode == InboxUpdateMode.Delete ? NotificationList.Except(selected) : NotificationList);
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

        public async Task NavigateToInboxMessage(InboxMessageInfo message)
        {
            // A null message or a busy navigator ignores the tap; the message object itself
            // becomes the detail page's argument.
            if (message == null || Navigator.IsBusy) return;
            await Navigator.NavigateTo(PageName.InboxNotificationView, message);
        }

        /// <summary>
        /// Sorts by date, newest or oldest first.
        /// </summary>
        public void SortInboxRecords(DateSort sort)
        {
            if (sort == null)
            {
                return;
            }
            // Only the option whose Name matches is selected, and the current list is re-sorted
            // without calling the server again.
            SortingList.ForEach(item => item.IsSelected = item.Name == sort.Name);
            ShowMessages(NotificationList);
        }
        #endregion Inbox Methods
    }
}
