using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Reviews a one-time or automatic payment and submits it (step 2 of the payment pages; the
    /// success page is step 3). Args: the PaymentInfo, then the amount, date and frequency chosen.
    /// </summary>
    public class PaymentConfirmationViewModel : BaseViewModel
    {
        #region Private Members
        private PaymentInfo currentPaymentInfo;
        private string paymentAmount;
        private string paymentDate;
        private string paymentFrequency;
        private bool isRecurringPayment;
        #endregion Private Members

        #region Properties
        public PaymentInfo CurrentPaymentInfo { get => currentPaymentInfo; set { currentPaymentInfo = value; OnPropertyChanged(nameof(CurrentPaymentInfo)); } }
        public string PaymentAmount { get => paymentAmount; set { paymentAmount = value; OnPropertyChanged(nameof(PaymentAmount)); } }
        public string PaymentDate { get => paymentDate; set { paymentDate = value; OnPropertyChanged(nameof(PaymentDate)); } }
        public string PaymentFrequency { get => paymentFrequency; set { paymentFrequency = value; OnPropertyChanged(nameof(PaymentFrequency)); } }
        public bool IsRecurringPayment { get => isRecurringPayment; set { isRecurringPayment = value; OnPropertyChanged(nameof(IsRecurringPayment)); } }
        #endregion Properties

        #region Overridable Methods
        public override void Init(params object[] args)
        {
            base.Init(args);
            PageHeaderLeftButton = "navigate_back_icon.png";
            if (!args.HasValidItem(true) || args[0] is not PaymentInfo paymentInfo)
            {
                return;
            }

            CurrentPaymentInfo = paymentInfo;
            PageHeader = paymentInfo.IsMakePayment ? "Payment" : "Auto Payment";
            PaymentAmount = args.Length > 1 ? args[1]?.ToString() : string.Empty;
            PaymentDate = args.Length > 2 ? args[2]?.ToString() : string.Empty;
            PaymentFrequency = args.Length > 3 ? args[3]?.ToString() : string.Empty;
            IsRecurringPayment = paymentInfo.IsRecurringPayment;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PaymentConfirmationView;
            AnalyticsService.LogScreenToGoogleAnalytics("Payments - Make Payment - 2 - Confirmation");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand submitCommand;
        public ICommand SubmitCommand => submitCommand ??= new Command<object>(async (parameter) => await ExecuteSubmitCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteSubmitCommand(object parameter)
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
