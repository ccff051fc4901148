/*
 * Fills the payments tab with three lists: payment cards, scheduled payments, and pending plus
 * past payments, and handles changes to a scheduled payment. Init clears the facade's cached
 * cards, then runs FillPaymentsTab and FillPaymentHistory one after the other. The history filter
 * used for the first page is kept in historyFilter and reused by FetchNextPaymentHistoryRecordSet,
 * which pages by offset, and by ReloadPayments. Changing a scheduled payment goes in order:
 * OpenScheduledPaymentDetailsCommand sets ScheduledPaymentInfo, EditScheduledPaymentCommand builds
 * the confirmation alert, and ConfirmEditPaymentCommand deletes or skips the payment and reloads
 * everything. Navigator.IsBusy keeps the edit commands from overlapping.
 */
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
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeader = "Payments";
                PageHeaderLeftButton = "nlglogo_short.png";
                PaymentsImage = "dollar_white.png";
                PaymentsColor = Color.FromArgb("#FFFFFF");
                AccessbilityPayments = "Payments link selected 2 of 3";
                EmptyDataImage = "dollar_gray.png";
                EmptyDataText = "No payments found";
                EmptyDataSubText = "Payments of your active policies will be listed here.";
                // The first item is the All Payments constant. OnPaymentsFilterItemSelected turns
                // each choice into a transaction type through ConvertPaymentType.
                PaymentHistoryFilterList = new List<string> { ALL_PAYMENTS_FILTER, "Premiums", "Loans" };
                FilterValue = string.Empty;
                AccessibilityPaymentFilter = "Filter Collapsed";

                // The cards are built again here, so the scheduled payments are those of this
                // build alone.
                BusinessFacade.Instance.PaymentInfoList = null;
                // The payment cards load before the history, and both are awaited in order.
                await FillPaymentsTab();
                await FillPaymentHistory(null);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PaymentsView;
            AnalyticsService.LogScreenToGoogleAnalytics("Payments");
        }
        #endregion Overridable Methods

        #region Payments Methods
        private const string ALL_PAYMENTS_FILTER = "All Payments";
        /// <summary>
        /// A page of history counts as full at 20 or more items, which means another page may
        /// exist. For example, 20 returned items allow another fetch, while 19 end the paging.
        /// </summary>
        private const int PAGE_SIZE = 20;

        /// <summary>
        /// Every scheduled payment; ScheduledPaymentInfoList shows the first or all of them.
        /// </summary>
        public List<PaymentInfo> scheduledPaymentList = new List<PaymentInfo>();

        /// <summary>
        /// The filter of the last history load. It is null only before the first
        /// FillPaymentHistory, and paging and reloads reuse it.
        /// </summary>
        private TransactionFilter historyFilter;
        /// <summary>
        /// All history pages loaded so far; its count is the offset of the next page.
        /// </summary>
        private List<PolicyTransaction> historyList = new List<PolicyTransaction>();
        private bool hasMoreHistory;

        /// <summary>
        /// The payment cards of the active policies, and the scheduled payments: one-time payments
        /// still to be drafted and the next draft of each automatic payment.
        /// </summary>
        private async Task FillPaymentsTab()
        {
            IsPaymentsLoading = true;
            try
            {
                var response = await PaymentHandler.GetPaymentInfoList();
                // On a session timeout, the sign-in prompt shows and the lists keep their previous
                // values. The finally block still recomputes the visibility.
                if (response?.ErrorMessage == SESSION_TIMEOUT)
                {
                    DisplayAuthenticationError = true;
                    return;
                }

                // A missing result becomes an empty list, so the tab shows the empty state instead
                // of failing.
                var paymentInfoList = response?.Result ?? new List<PaymentInfo>();
                // The scheduled one-time payments from the facade (none if null) are joined with
                // the automatic payments that have a draft date, where DateTime.MinValue means no
                // date, and sorted by date. For example, one one-time and two automatic payments
                // give a count of 3.
                scheduledPaymentList = (BusinessFacade.Instance.ScheduledPaymentInfoList ?? new List<PaymentInfo>())
                                        .Concat(paymentInfoList.Where(item => item.IsAutoPayment && item.PaymentDate != DateTime.MinValue))
                                        .OrderBy(item => item.PaymentDate).ToList();
                HasScheduledPayments = scheduledPaymentList.Count > 0;
                HasMoreThanOneSheduledPayments = scheduledPaymentList.Count > 1;
                // Computed even for small counts, so one payment gives "Show 0 More", while
                // HasMoreThanOneSheduledPayments is false. Three payments give "Show 2 More".
                SheduledPaymentShowMoreLinkText = $"Show {scheduledPaymentList.Count - 1} More";
                // Only the earliest scheduled payment is listed at first.
                ScheduledPaymentInfoList = scheduledPaymentList.Take(1).ToList();
                PaymentInfoList = paymentInfoList;
                HasPayments = paymentInfoList.Count > 0;
            }
            finally
            {
                // Runs in finally, so visibility is set even after a timeout or an exception.
                IsPaymentsListVisible = HasPayments || HasScheduledPayments;
                IsPaymentsLoading = false;
            }
        }

        /// <summary>
        /// The payments under processing and the first page of the payment history for the filter.
        /// </summary>
        private async Task FillPaymentHistory(TransactionFilter filter)
        {
            IsPaymentHistoryLoading = true;
            try
            {
                // A null filter means both premium payments and loan repayments. Storing it lets
                // paging and reloads repeat the same query.
                historyFilter = filter ?? new TransactionFilter { TransactionTypes = new[] { "Premium Payment", "Loan Repayment" } };
                // The bank master is fetched once and shared by every policy below.
                var bankMasterDetails = (await PaymentHandler.FetchBankMasterDetails())?.Result;
                var pendingPayments = new List<PolicyTransaction>();
                // Inactive, no-info and restricted policies are skipped.
                foreach (var policy in BusinessFacade.Instance.CurrentCustomer.PolicyList.Where(item => !item.IsInactive && !item.IsNoInfo && !item.IsRestricted))
                {
                    // A null result from a policy adds nothing.
                    pendingPayments.AddRange(PaymentHandler.GetPaymentsUnderProcessing(policy, bankMasterDetails) ?? new List<PolicyTransaction>());
                }
                // Receives the payments under processing, converted to objects for the bound list.
                ScheduledPaymentsList = pendingPayments.Cast<object>().ToList();

                // Offset 0 requests the first page.
                var response = await PaymentHandler.GetTransactionHistory(historyFilter, 0);
                // A failed call gives an empty history.
                historyList = response != null && response.IsSuccess ? response.Result : new List<PolicyTransaction>();
                hasMoreHistory = historyList.Count >= PAGE_SIZE;
                PaymentsList = historyList.Cast<object>().ToList();
                IsPaymentHistoryAvailable = pendingPayments.Count > 0 || historyList.Count > 0;
                // True only when an unfiltered load found nothing. ReloadPayments passes the
                // stored historyFilter, which is never null after the first fill, so a reload
                // always sets this false.
                IsPaymentsFilterNotApplicable = !IsPaymentHistoryAvailable && filter == null;
            }
            finally
            {
                IsPaymentHistoryLoading = false;
            }
        }

        /// <summary>
        /// Reloads everything after a scheduled payment changed, from the server.
        /// </summary>
        private async Task ReloadPayments()
        {
            // The cached cards and bank master are cleared so the refill does not use data from
            // before the change.
            BusinessFacade.Instance.PaymentInfoList = null;
            BusinessFacade.Instance.CurrentCustomer.BankMasterDetails = null;
            await FillPaymentsTab();
            // Reloads the history with the filter the user had chosen.
            await FillPaymentHistory(historyFilter);
        }

        private ICommand openScheduledPaymentDetailsCommand;
        public ICommand OpenScheduledPaymentDetailsCommand => openScheduledPaymentDetailsCommand ??= new Command<object>((parameter) =>
        {
            // Anything other than a PaymentInfo is ignored.
            if (parameter is PaymentInfo paymentInfo)
            {
                ScheduledPaymentInfo = paymentInfo;
                IsScheduledPaymentInfoPopupVisible = true;
            }
        });

        /// <summary>
        /// "Premiums" or "Loans" shows only those payments; "All Payments" shows both.
        /// </summary>
        public async Task OnPaymentsFilterItemSelected(string filter)
        {
            try
            {
                AccessibilityPaymentFilter = "Filter Collapsed";
                // A null choice is treated as an empty string. When ConvertPaymentType returns
                // empty, the label suffix is cleared and the history reloads with both types.
                var paymentType = PaymentHandler.ConvertPaymentType(filter ?? string.Empty);
                // The leading space lets the choice be appended to a label, as in " Premiums".
                FilterValue = string.IsNullOrEmpty(paymentType) ? string.Empty : " " + filter;
                await FillPaymentHistory(string.IsNullOrEmpty(paymentType) ? null : new TransactionFilter { TransactionTypes = new[] { paymentType } });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// The next page of the history, while the last page was full.
        /// </summary>
        public async Task FetchNextPaymentHistoryRecordSet()
        {
            // Stops after a short page and while another load is running, so repeated scroll
            // events do not fetch the same offset twice.
            if (!hasMoreHistory || IsPaymentHistoryLoading)
            {
                return;
            }

            IsPaymentHistoryLoading = true;
            try
            {
                // The offset is the number of items already loaded; with 20 loaded, the request
                // starts at 20.
                var response = await PaymentHandler.GetTransactionHistory(historyFilter, historyList.Count);
                var nextPage = response != null && response.IsSuccess ? response.Result : new List<PolicyTransaction>();
                // A failed fetch counts as an empty page, which ends the paging.
                hasMoreHistory = nextPage.Count >= PAGE_SIZE;
                historyList.AddRange(nextPage);
                // A new list instance is assigned so that the property change is raised.
                PaymentsList = historyList.Cast<object>().ToList();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsPaymentHistoryLoading = false;
            }
        }

        private void DisplayPaymentError(ServiceResponse<BankMaster> response)
        {
            // The same split as on the confirmation page: a timeout shows the sign-in prompt, and
            // other errors show a popup with the server message or the generic one.
            if (response?.ErrorMessage == SESSION_TIMEOUT)
            {
                DisplayAuthenticationError = true;
                return;
            }
            ErrorTitle = "Payment Not Updated";
            ErrorMessage1 = string.IsNullOrWhiteSpace(response?.ErrorMessage) ? GENERIC_ERROR_MESSAGE : response.ErrorMessage;
            IsErrorPopupVisible = true;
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
        /// Both close commands only hide their popup and finish at once.
        /// </summary>
        private Task ExecuteCancelEditPaymentCommand(object parameter)
        {
            IsEditPaymentAlertVisible = false;
            return Task.CompletedTask;
        }

        private Task ExecuteCloseScheduledPaymentDetailsCommand(object parameter)
        {
            IsScheduledPaymentInfoPopupVisible = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Deletes the one-time payment, or skips the next draft of the automatic payment.
        /// </summary>
        private async Task ExecuteConfirmEditPaymentCommand(object parameter)
        {
            // Needs the payment picked in the details popup and an idle navigator.
            if (Navigator.IsBusy || ScheduledPaymentInfo == null)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                // The alert closes before the call, so it stays hidden even when the call fails.
                IsEditPaymentAlertVisible = false;
                // Automatic payments go through UpdateAutoPayment, and one-time payments through
                // DeleteScheduledPayment.
                var response = ScheduledPaymentInfo.IsAutoPayment
                    ? await PaymentHandler.UpdateAutoPayment(ScheduledPaymentInfo, new List<int> { 2 }, false, true)
                    : await PaymentHandler.DeleteScheduledPayment(ScheduledPaymentInfo);
                if (response == null || !response.IsSuccess)
                {
                    DisplayPaymentError(response);
                    return;
                }

                // On success, the details popup closes and every list is rebuilt from the server.
                IsScheduledPaymentInfoPopupVisible = false;
                await ReloadPayments();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        /// <summary>
        /// Asks to confirm the change: the deletion of a one-time payment, or skipping the next
        /// draft of an automatic payment, which can be done only once in a row.
        /// </summary>
        private async Task ExecuteEditScheduledPaymentCommand(object parameter)
        {
            if (Navigator.IsBusy || ScheduledPaymentInfo == null)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                var message1 = new FormattedString();
                var message2 = new FormattedString();
                if (ScheduledPaymentInfo.IsAutoPayment)
                {
                    // Automatic payments are first checked against the server to see whether they
                    // were already skipped.
                    var skipResponse = await PaymentHandler.CheckAutoPaymentIsSkippedOnce(ScheduledPaymentInfo);
                    if (skipResponse == null || !skipResponse.IsSuccess)
                    {
                        ErrorTitle = "Payment Not Updated";
                        // Only a null message falls back to the generic text here; an empty
                        // message is shown as it is.
                        ErrorMessage1 = skipResponse?.ErrorMessage ?? GENERIC_ERROR_MESSAGE;
                        IsErrorPopupVisible = true;
                        return;
                    }

                    // A "True" result in any letter case blocks the skip. Any other value lets the
                    // skip alert open.
                    if (string.Equals(skipResponse.Result, "True", StringComparison.OrdinalIgnoreCase))
                    {
                        IsScheduledPaymentInfoPopupVisible = false;
                        DisplayAlertPopup("warning_orange.png", "Skip Payment", "This auto-payment has already been skipped once. The next draft cannot be skipped as well.", false);
                        return;
                    }

                    EditPaymentAlertTitle = "Skip Next Auto-payment";
                    message1.Spans.Add(GetRegularTextSpan("Your auto-payment of ", "#3F403C"));
                    message1.Spans.Add(GetBoldTextSpan(ScheduledPaymentInfo.PaymentDueAmount, "#3F403C"));
                    message1.Spans.Add(GetRegularTextSpan(" drafting on ", "#3F403C"));
                    message1.Spans.Add(GetBoldTextSpan(ScheduledPaymentInfo.PaymentDueDate, "#3F403C"));
                    message1.Spans.Add(GetRegularTextSpan(" will be skipped.", "#3F403C"));
                    message2.Spans.Add(GetRegularTextSpan("Your auto-payment continues with the following draft. Only one draft in a row can be skipped.", "#3F403C"));
                }
                else
                {
                    EditPaymentAlertTitle = "Delete Scheduled Payment";
                    message1.Spans.Add(GetRegularTextSpan("Your one-time payment of ", "#3F403C"));
                    message1.Spans.Add(GetBoldTextSpan(ScheduledPaymentInfo.PaymentDueAmount, "#3F403C"));
                    message1.Spans.Add(GetRegularTextSpan(" scheduled for ", "#3F403C"));
                    message1.Spans.Add(GetBoldTextSpan(ScheduledPaymentInfo.PaymentDueDate, "#3F403C"));
                    message1.Spans.Add(GetRegularTextSpan(" will be deleted.", "#3F403C"));
                    message2.Spans.Add(GetRegularTextSpan("A payment due on this policy must then be made another way.", "#3F403C"));
                }
                // The details popup is replaced by the confirmation alert.
                // ConfirmEditPaymentCommand or CancelEditPaymentCommand then closes it.
                EditPaymentAlertMessage1 = message1;
                EditPaymentAlertMessage2 = message2;
                IsScheduledPaymentInfoPopupVisible = false;
                IsEditPaymentAlertVisible = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Cleared on every path, including the early returns from the skip check.
                Navigator.IsBusy = IsLoading = false;
            }
        }

        #endregion Commands
    }
}
