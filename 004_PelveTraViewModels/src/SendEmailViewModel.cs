using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Writes a message or feedback to customer service, optionally about one policy. Arg: the
    /// page title (e.g. "Share Feedback").
    /// </summary>
    public class SendEmailViewModel : BaseViewModel
    {
        #region Private Members
        private string fromEmail;
        private string fromEmailError;
        private List<string> policyNumberList;
        private string selectedPolicyNumber;
        private string message;
        private string messageError;
        #endregion Private Members

        #region Properties
        public string FromEmail { get => fromEmail; set { fromEmail = value; OnPropertyChanged(nameof(FromEmail)); } }
        public string FromEmailError { get => fromEmailError; set { fromEmailError = value; OnPropertyChanged(nameof(FromEmailError)); } }
        public List<string> PolicyNumberList { get => policyNumberList; set { policyNumberList = value; OnPropertyChanged(nameof(PolicyNumberList)); } }
        public string SelectedPolicyNumber { get => selectedPolicyNumber; set { selectedPolicyNumber = value; OnPropertyChanged(nameof(SelectedPolicyNumber)); } }
        public string Message { get => message; set { message = value; OnPropertyChanged(nameof(Message)); } }
        public string MessageError { get => messageError; set { messageError = value; OnPropertyChanged(nameof(MessageError)); } }
        #endregion Properties

        #region Overridable Methods
        public override void Init(params object[] args)
        {
            base.Init(args);
            PageHeader = args.HasValidItem(true) ? args[0].ToString() : "Send Message";
            PageHeaderLeftButton = "navigate_back_icon.png";

            var customer = BusinessFacade.Instance.CurrentCustomer;
            FromEmail = GetContactInfo(customer, "EM");
            PolicyNumberList = customer?.PolicyList?.Select(p => p.PolicyNumber).ToList() ?? new List<string>();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.SendEmailView;
            AnalyticsService.LogScreenToGoogleAnalytics(PageHeader);
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand sendCommand;
        public ICommand SendCommand => sendCommand ??= new Command<object>(async (parameter) => await ExecuteSendCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 12 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteSendCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            var task = Navigator.NavigateBack();
            if (task != null) await task;
        });
        #endregion Commands
    }
}
