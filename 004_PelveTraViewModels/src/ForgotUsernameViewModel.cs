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
    /// E-mails users their username after checking their last name and e-mail address.
    /// </summary>
    public class ForgotUsernameViewModel : BaseViewModel
    {
        #region Private Members
        private string accessibilityForgotUsername;
        private string email;
        private string emailError;
        private string lastName;
        private string lastNameError;
        #endregion Private Members

        #region Properties
        public string AccessibilityForgotUsername { get => accessibilityForgotUsername; set { accessibilityForgotUsername = value; OnPropertyChanged(nameof(AccessibilityForgotUsername)); } }
        public string Email { get => email; set { email = value; OnPropertyChanged(nameof(Email)); } }
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string LastName { get => lastName; set { lastName = value; OnPropertyChanged(nameof(LastName)); } }
        public string LastNameError { get => lastNameError; set { lastNameError = value; OnPropertyChanged(nameof(LastNameError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ForgotUsernameView;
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

        private ICommand validateAndSendEmailCommand;
        public ICommand ValidateAndSendEmailCommand => validateAndSendEmailCommand ??= new Command<object>(async (parameter) => await ExecuteValidateAndSendEmailCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 3 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteValidateAndSendEmailCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
