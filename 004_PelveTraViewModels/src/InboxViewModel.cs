using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Lists, sorts, marks read and deletes the policy messages of the inbox.
    /// </summary>
    public class InboxViewModel : BaseViewModel
    {
        #region Private Members
        private bool hasNoRecords;
        private bool isEditMode;
        private bool isNotificationLayoutVisible;
        private List<InboxMessageInfo> notificationList;
        private List<DateSort> sortingList;
        #endregion Private Members

        #region Properties
        public bool HasNoRecords { get => hasNoRecords; set { hasNoRecords = value; OnPropertyChanged(nameof(HasNoRecords)); } }
        public bool IsEditMode { get => isEditMode; set { isEditMode = value; OnPropertyChanged(nameof(IsEditMode)); } }
        public bool IsNotificationLayoutVisible { get => isNotificationLayoutVisible; set { isNotificationLayoutVisible = value; OnPropertyChanged(nameof(IsNotificationLayoutVisible)); } }
        public List<InboxMessageInfo> NotificationList { get => notificationList; set { notificationList = value; OnPropertyChanged(nameof(NotificationList)); } }
        public List<DateSort> SortingList { get => sortingList; set { sortingList = value; OnPropertyChanged(nameof(SortingList)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.InboxView;
        }
        #endregion Overridable Methods

        #region Inbox Methods
        /// <summary>
        /// Part of the screen's job (job 11 of PLAN.md), filled when that job is done.
        /// </summary>
        public void DeleteMessages()
        {
        }

        /// <summary>
        /// Part of the screen's job (job 11 of PLAN.md), filled when that job is done.
        /// </summary>
        public void MarkMessagesAsRead()
        {
        }

        public async Task NavigateToInboxMessage(InboxMessageInfo message)
        {
            if (message == null || Navigator.IsBusy) return;
            await Navigator.NavigateTo(PageName.InboxNotificationView, message);
        }

        /// <summary>
        /// Part of the screen's job (job 11 of PLAN.md), filled when that job is done.
        /// </summary>
        public void SortInboxRecords(DateSort sort)
        {
        }
        #endregion Inbox Methods

        #region Commands

        #endregion Commands
    }
}
