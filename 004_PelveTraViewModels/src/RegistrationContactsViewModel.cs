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
    /// The registration step for the contact details of the new account.
    /// </summary>
    public class RegistrationContactsViewModel : BaseViewModel
    {
        #region Private Members
        private string emailError;
        private string emailId;
        private bool isValidMobileNumber;
        private string mobileError;
        private string mobileNumber;
        #endregion Private Members

        #region Properties
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public string EmailId { get => emailId; set { emailId = value; OnPropertyChanged(nameof(EmailId)); } }
        public bool IsValidMobileNumber { get => isValidMobileNumber; set { isValidMobileNumber = value; OnPropertyChanged(nameof(IsValidMobileNumber)); } }
        public string MobileError { get => mobileError; set { mobileError = value; OnPropertyChanged(nameof(MobileError)); } }
        public string MobileNumber { get => mobileNumber; set { mobileNumber = value; OnPropertyChanged(nameof(MobileNumber)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RegistrationContactsView;
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand navigateToLoginCommand;
        public ICommand NavigateToLoginCommand => navigateToLoginCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            await Navigator.NavigateTo(PageName.LoginView);
        });

        private ICommand nextCommand;
        public ICommand NextCommand => nextCommand ??= new Command<object>(async (parameter) => await ExecuteNextCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteNextCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
