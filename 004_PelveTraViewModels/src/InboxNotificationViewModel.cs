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
    /// Shows one inbox message (marked read on opening) and deletes it.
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
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.InboxNotificationView;
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand deleteNotificationCommand;
        public ICommand DeleteNotificationCommand => deleteNotificationCommand ??= new Command<object>(async (parameter) => await ExecuteDeleteNotificationCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 11 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteDeleteNotificationCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
