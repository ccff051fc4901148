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
    /// Verifies the user (username, e-mail and a one-time code) before a new password is set.
    /// </summary>
    public class ForgotPasswordViewModel : UserAccountBaseViewModel
    {
        #region Private Members
        private string accessibilityValidateCode;
        private string email;
        private string emailError;
        private string userNameError;
        private string username;
        #endregion Private Members

        #region Properties
        public string AccessibilityValidateCode { get => accessibilityValidateCode; set { accessibilityValidateCode = value; OnPropertyChanged(nameof(AccessibilityValidateCode)); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string UserNameError { get => userNameError; set { userNameError = value; OnPropertyChanged(nameof(UserNameError)); } }
        public string Username { get => username; set { username = value; OnPropertyChanged(nameof(Username)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ForgotPasswordView;
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        });

        private ICommand validateAndSendCodeCommand;
        public ICommand ValidateAndSendCodeCommand => validateAndSendCodeCommand ??= new Command<object>(async (parameter) => await ExecuteValidateAndSendCodeCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 3 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteValidateAndSendCodeCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
