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
    /// The second registration step: the policy number, and the e-mail and mobile of a trust.
    /// </summary>
    public class RegistrationStep2ViewModel : BaseViewModel
    {
        #region Private Members
        private string emailError;
        private bool isPolicyNumberMatched;
        private bool isTrustRegistration;
        private bool isValidTrustMobile;
        private string policyNumber;
        private string policyNumberError;
        private string trustEmail;
        private string trustMobile;
        private string trustMobileError;
        #endregion Private Members

        #region Properties
        public string EmailError { get => emailError; set { emailError = value; OnPropertyChanged(nameof(EmailError)); } }
        public bool IsPolicyNumberMatched { get => isPolicyNumberMatched; set { isPolicyNumberMatched = value; OnPropertyChanged(nameof(IsPolicyNumberMatched)); } }
        public bool IsTrustRegistration { get => isTrustRegistration; set { isTrustRegistration = value; OnPropertyChanged(nameof(IsTrustRegistration)); } }
        public bool IsValidTrustMobile { get => isValidTrustMobile; set { isValidTrustMobile = value; OnPropertyChanged(nameof(IsValidTrustMobile)); } }
        public string PolicyNumber { get => policyNumber; set { policyNumber = value; OnPropertyChanged(nameof(PolicyNumber)); } }
        public string PolicyNumberError { get => policyNumberError; set { policyNumberError = value; OnPropertyChanged(nameof(PolicyNumberError)); } }
        public string TrustEmail { get => trustEmail; set { trustEmail = value; OnPropertyChanged(nameof(TrustEmail)); } }
        public string TrustMobile { get => trustMobile; set { trustMobile = value; OnPropertyChanged(nameof(TrustMobile)); } }
        public string TrustMobileError { get => trustMobileError; set { trustMobileError = value; OnPropertyChanged(nameof(TrustMobileError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.RegistrationStep2View;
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
