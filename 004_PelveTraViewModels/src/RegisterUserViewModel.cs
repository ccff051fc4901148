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
    /// The last registration step: the username, the password and the marketing opt-in of the new online account.
    /// </summary>
    public class RegisterUserViewModel : UserAccountBaseViewModel
    {
        #region Private Members
        private string errorText;
        private bool isErrorVisible;
        private bool isUsernameAccepted;
        private string receiveUpdatesAccessibilityText;
        private string receiveUpdatesImage;
        private string username;
        private string usernameError;
        #endregion Private Members

        #region Properties
        public string ErrorText { get => errorText; set { errorText = value; OnPropertyChanged(nameof(ErrorText)); } }
        public bool IsErrorVisible { get => isErrorVisible; set { isErrorVisible = value; OnPropertyChanged(nameof(IsErrorVisible)); } }
        public bool IsUsernameAccepted { get => isUsernameAccepted; set { isUsernameAccepted = value; OnPropertyChanged(nameof(IsUsernameAccepted)); } }
        public string ReceiveUpdatesAccessibilityText { get => receiveUpdatesAccessibilityText; set { receiveUpdatesAccessibilityText = value; OnPropertyChanged(nameof(ReceiveUpdatesAccessibilityText)); } }
        public string ReceiveUpdatesImage { get => receiveUpdatesImage; set { receiveUpdatesImage = value; OnPropertyChanged(nameof(ReceiveUpdatesImage)); } }
        public string Username { get => username; set { username = value; OnPropertyChanged(nameof(Username)); } }
        public string UsernameError { get => usernameError; set { usernameError = value; OnPropertyChanged(nameof(UsernameError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RegisterUserView;
        }
        #endregion Overridable Methods

        #region Username
        private ICommand validateUsernameCommand;
        public ICommand ValidateUsernameCommand => validateUsernameCommand ??= new Command<object>(async (parameter) => await ExecuteValidateUsernameCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteValidateUsernameCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The view binds this spelling; the code-behind uses AccessibilityNext.
        /// </summary>
        public string AccessibiltyNext { get => AccessibilityNext; set { AccessibilityNext = value; OnPropertyChanged(nameof(AccessibiltyNext)); } }
        #endregion Username

        #region Commands
        private ICommand backCommand;
        public ICommand BackCommand => backCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        });

        private ICommand nextCommand;
        public ICommand NextCommand => nextCommand ??= new Command<object>(async (parameter) => await ExecuteNextCommand(parameter));

        private ICommand receiveUpdatesCommand;
        public ICommand ReceiveUpdatesCommand => receiveUpdatesCommand ??= new Command<object>(async (parameter) => await ExecuteReceiveUpdatesCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteNextCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteReceiveUpdatesCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
