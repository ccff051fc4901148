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
    /// The payments hub: payments due, scheduled payments (view, edit, cancel) and the payment history with its filters.
    /// </summary>
    public class PaymentsViewModel : BaseViewModel
    {
        #region Private Members
        private string accessibilityDateRangeFilter;
        private string accessibilityPaymentFilter;
        private FormattedString editPaymentAlertMessage1;
        private FormattedString editPaymentAlertMessage2;
        private string editPaymentAlertTitle;
        private string filterValue;
        private bool hasMoreThanOneSheduledPayments;
        private bool hasPayments;
        private bool hasScheduledPayments;
        private bool isPaymentHistoryAvailable;
        private bool isPaymentHistoryLoading;
        private bool isPaymentsFilterNotApplicable;
        private bool isPaymentsListVisible;
        private bool isPaymentsLoading;
        private List<string> paymentHistoryFilterList;
        private List<PaymentInfo> paymentInfoList;
        private List<object> paymentsList;
        private PaymentInfo scheduledPaymentInfo;
        private List<PaymentInfo> scheduledPaymentInfoList;
        private List<object> scheduledPaymentsList;
        private string sheduledPaymentShowMoreLinkText;
        private bool isScheduledPaymentInfoPopupVisible;
        private bool isEditPaymentAlertVisible;
        #endregion Private Members

        #region Properties
        public string AccessibilityDateRangeFilter { get => accessibilityDateRangeFilter; set { accessibilityDateRangeFilter = value; OnPropertyChanged(nameof(AccessibilityDateRangeFilter)); } }
        public string AccessibilityPaymentFilter { get => accessibilityPaymentFilter; set { accessibilityPaymentFilter = value; OnPropertyChanged(nameof(AccessibilityPaymentFilter)); } }
        public FormattedString EditPaymentAlertMessage1 { get => editPaymentAlertMessage1; set { editPaymentAlertMessage1 = value; OnPropertyChanged(nameof(EditPaymentAlertMessage1)); } }
        public FormattedString EditPaymentAlertMessage2 { get => editPaymentAlertMessage2; set { editPaymentAlertMessage2 = value; OnPropertyChanged(nameof(EditPaymentAlertMessage2)); } }
        public string EditPaymentAlertTitle { get => editPaymentAlertTitle; set { editPaymentAlertTitle = value; OnPropertyChanged(nameof(EditPaymentAlertTitle)); } }
        public string FilterValue { get => filterValue; set { filterValue = value; OnPropertyChanged(nameof(FilterValue)); } }
        public bool HasMoreThanOneSheduledPayments { get => hasMoreThanOneSheduledPayments; set { hasMoreThanOneSheduledPayments = value; OnPropertyChanged(nameof(HasMoreThanOneSheduledPayments)); } }
        public bool HasPayments { get => hasPayments; set { hasPayments = value; OnPropertyChanged(nameof(HasPayments)); } }
        public bool HasScheduledPayments { get => hasScheduledPayments; set { hasScheduledPayments = value; OnPropertyChanged(nameof(HasScheduledPayments)); } }
        public bool IsPaymentHistoryAvailable { get => isPaymentHistoryAvailable; set { isPaymentHistoryAvailable = value; OnPropertyChanged(nameof(IsPaymentHistoryAvailable)); } }
        public bool IsPaymentHistoryLoading { get => isPaymentHistoryLoading; set { isPaymentHistoryLoading = value; OnPropertyChanged(nameof(IsPaymentHistoryLoading)); } }
        public bool IsPaymentsFilterNotApplicable { get => isPaymentsFilterNotApplicable; set { isPaymentsFilterNotApplicable = value; OnPropertyChanged(nameof(IsPaymentsFilterNotApplicable)); } }
        public bool IsPaymentsListVisible { get => isPaymentsListVisible; set { isPaymentsListVisible = value; OnPropertyChanged(nameof(IsPaymentsListVisible)); } }
        public bool IsPaymentsLoading { get => isPaymentsLoading; set { isPaymentsLoading = value; OnPropertyChanged(nameof(IsPaymentsLoading)); } }
        public List<string> PaymentHistoryFilterList { get => paymentHistoryFilterList; set { paymentHistoryFilterList = value; OnPropertyChanged(nameof(PaymentHistoryFilterList)); } }
        public List<PaymentInfo> PaymentInfoList { get => paymentInfoList; set { paymentInfoList = value; OnPropertyChanged(nameof(PaymentInfoList)); } }
        public List<object> PaymentsList { get => paymentsList; set { paymentsList = value; OnPropertyChanged(nameof(PaymentsList)); } }
        public PaymentInfo ScheduledPaymentInfo { get => scheduledPaymentInfo; set { scheduledPaymentInfo = value; OnPropertyChanged(nameof(ScheduledPaymentInfo)); } }
        public List<PaymentInfo> ScheduledPaymentInfoList { get => scheduledPaymentInfoList; set { scheduledPaymentInfoList = value; OnPropertyChanged(nameof(ScheduledPaymentInfoList)); } }
        public List<object> ScheduledPaymentsList { get => scheduledPaymentsList; set { scheduledPaymentsList = value; OnPropertyChanged(nameof(ScheduledPaymentsList)); } }
        public string SheduledPaymentShowMoreLinkText { get => sheduledPaymentShowMoreLinkText; set { sheduledPaymentShowMoreLinkText = value; OnPropertyChanged(nameof(SheduledPaymentShowMoreLinkText)); } }
        public bool IsScheduledPaymentInfoPopupVisible { get => isScheduledPaymentInfoPopupVisible; set { isScheduledPaymentInfoPopupVisible = value; OnPropertyChanged(nameof(IsScheduledPaymentInfoPopupVisible)); } }
        public bool IsEditPaymentAlertVisible { get => isEditPaymentAlertVisible; set { isEditPaymentAlertVisible = value; OnPropertyChanged(nameof(IsEditPaymentAlertVisible)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PaymentsView;
        }
        #endregion Overridable Methods

        #region Payments Methods
        /// <summary>
        /// Every scheduled payment; ScheduledPaymentInfoList shows the first or all of them.
        /// </summary>
        public List<PaymentInfo> scheduledPaymentList = new List<PaymentInfo>();

        private ICommand openScheduledPaymentDetailsCommand;
        public ICommand OpenScheduledPaymentDetailsCommand => openScheduledPaymentDetailsCommand ??= new Command<object>((parameter) =>
        {
            if (parameter is PaymentInfo paymentInfo)
            {
                ScheduledPaymentInfo = paymentInfo;
                IsScheduledPaymentInfoPopupVisible = true;
            }
        });

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        public Task OnPaymentsFilterItemSelected(string filter)
        {
            FilterValue = filter;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        public Task FetchNextPaymentHistoryRecordSet()
        {
            return Task.CompletedTask;
        }
        #endregion Payments Methods

        #region Commands
        private ICommand cancelEditPaymentCommand;
        public ICommand CancelEditPaymentCommand => cancelEditPaymentCommand ??= new Command<object>(async (parameter) => await ExecuteCancelEditPaymentCommand(parameter));

        private ICommand closeScheduledPaymentDetailsCommand;
        public ICommand CloseScheduledPaymentDetailsCommand => closeScheduledPaymentDetailsCommand ??= new Command<object>(async (parameter) => await ExecuteCloseScheduledPaymentDetailsCommand(parameter));

        private ICommand confirmEditPaymentCommand;
        public ICommand ConfirmEditPaymentCommand => confirmEditPaymentCommand ??= new Command<object>(async (parameter) => await ExecuteConfirmEditPaymentCommand(parameter));

        private ICommand editScheduledPaymentCommand;
        public ICommand EditScheduledPaymentCommand => editScheduledPaymentCommand ??= new Command<object>(async (parameter) => await ExecuteEditScheduledPaymentCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCancelEditPaymentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCloseScheduledPaymentDetailsCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteConfirmEditPaymentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 7 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteEditScheduledPaymentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
