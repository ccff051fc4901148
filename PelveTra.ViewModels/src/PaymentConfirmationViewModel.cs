/*
 * Shows the payment chosen on the previous page for review and sends it when the user submits.
 * Init copies the PaymentInfo and the amount, date and frequency strings from the navigation
 * arguments into bound properties. ExecuteSubmitCommand sends a one-time payment through
 * MakePayment. For an automatic payment, it first replaces the PaymentInfo's bank master with one
 * built by CreateAutoPaymentDetails and then calls UpdateAutoPayment. On success, the result is
 * merged by UpdateProcessedPayment and the success page gets the PaymentInfo, date, type, amount
 * and whether the automatic payment is new.
 */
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
            // Without a valid first argument of type PaymentInfo, the page keeps only the back
            // button, and SubmitCommand then does nothing because CurrentPaymentInfo is null.
            if (!args.HasValidItem(true) || args[0] is not PaymentInfo paymentInfo)
            {
                return;
            }

            CurrentPaymentInfo = paymentInfo;
            PageHeader = paymentInfo.IsMakePayment ? "Payment" : "Auto Payment";
            // Missing trailing arguments give empty strings, while null arguments give null
            // through ?.ToString().
            PaymentAmount = args.Length > 1 ? args[1]?.ToString() : string.Empty;
            PaymentDate = args.Length > 2 ? args[2]?.ToString() : string.Empty;
            PaymentFrequency = args.Length > 3 ? args[3]?.ToString() : string.Empty;
            // Shown as recurring for a one-time payment marked recurring and for every automatic
            // payment, since IsMakePayment is false for those.
            IsRecurringPayment = paymentInfo.IsRecurringPayment || !paymentInfo.IsMakePayment;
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
        /// Submits a one-time payment (with its recurring schedule when chosen) or the automatic
        /// payment, merges the result into the payment cards and shows the success page.
        /// </summary>
        private async Task ExecuteSubmitCommand(object parameter)
        {
            // Guards against double taps and against a page opened without a PaymentInfo.
            if (Navigator.IsBusy || CurrentPaymentInfo == null)
            {
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Submit click", "Make Payment Confirmation", "Payments - Make Payment - Confirmation Submit");
            Navigator.IsBusy = IsLoading = true;
            try
            {
                // Read before the service calls, so the success page gets the value as it was when
                // Submit was pressed.
                var isNewAutoPayment = CurrentPaymentInfo.IsNewAutoPayment;
                ServiceType serviceType;
                ServiceResponse<BankMaster> response;
                if (CurrentPaymentInfo.IsMakePayment)
                {
                    serviceType = ServiceType.SAVE_PAYMENT;
                    response = await PaymentHandler.MakePayment(CurrentPaymentInfo, PaymentAmount, CurrentPaymentInfo.IsRecurringPayment);
                }
                else
                {
                    serviceType = ServiceType.SAVE_AUTO_PAYMENTS;
                    // Overwrites the shared PaymentInfo's bank master. CreateAutoPaymentDetails
                    // reads the previous one first, to keep the existing payment's id.
                    CurrentPaymentInfo.BankMasterDetails = CreateAutoPaymentDetails();
                    response = await PaymentHandler.UpdateAutoPayment(CurrentPaymentInfo, new List<int> { 2 }, isNewAutoPayment);
                }

                if (response == null || !response.IsSuccess)
                {
                    // A session timeout shows the sign-in prompt instead of the payment error
                    // popup.
                    if (response?.ErrorMessage == SESSION_TIMEOUT)
                    {
                        DisplayAuthenticationError = true;
                        return;
                    }
                    ErrorTitle = "Payment Not Submitted";
                    // A missing or blank server message falls back to the generic message.
                    ErrorMessage1 = string.IsNullOrWhiteSpace(response?.ErrorMessage) ? GENERIC_ERROR_MESSAGE : response.ErrorMessage;
                    IsErrorPopupVisible = true;
                    return;
                }

                // Merges the processed payment into the cached payment data before leaving the
                // page.
                PaymentHandler.UpdateProcessedPayment(CurrentPaymentInfo, serviceType, response, CurrentPaymentInfo.AccountDetails);
                await Navigator.NavigateTo(PageName.PaymentSuccessView, CurrentPaymentInfo, PaymentDate, CurrentPaymentInfo.PaymentType ?? string.Empty, PaymentAmount, isNewAutoPayment);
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
        /// The bank master of the automatic payment: the policy's wallet (or a new one for the
        /// account entered) with one payment of the amount, frequency and first draft chosen; an
        /// existing automatic payment keeps its id.
        /// </summary>
        private BankMaster CreateAutoPaymentDetails()
        {
            // The existing payment is the first one under the first payor, wallet and policy. It
            // is null for a new automatic payment or when any level is missing.
            var existingPayment = CurrentPaymentInfo.IsNewAutoPayment ? null
                : CurrentPaymentInfo.BankMasterDetails?.Payors?.FirstOrDefault()?.Wallets?.FirstOrDefault()?.Policies?.FirstOrDefault()?.Payments?.FirstOrDefault();
            var bankMaster = PaymentHandler.CreateBankMasterDetails(CurrentPaymentInfo.PolicyNumber, PaymentAmount, CurrentPaymentInfo.AccountDetails,
                                                                    CurrentPaymentInfo.BankMasterDetails, CurrentPaymentInfo.DraftDate);
            // Fills the first payment at each level of the bank master that
            // CreateBankMasterDetails returns.
            var payment = bankMaster.Payors[0].Wallets[0].Policies[0].Payments[0];
            var draftDate = CurrentPaymentInfo.DraftDate.ToDate();
            // An unparsable frequency value leaves paymentFrequency at 0.
            int.TryParse(Helpers.GetPaymentFrequencyValue(CurrentPaymentInfo.Frequency), out var paymentFrequency);
            // An existing automatic payment keeps its id; a new one gets an empty string.
            payment.MelleliaId = existingPayment?.MelleliaId ?? string.Empty;
            payment.LoanCode = CurrentPaymentInfo.LoanCode ?? string.Empty;
            payment.PaymentFreq = paymentFrequency;
            // The draft date is also split into parts. The day has no leading zero (day 7 gives
            // "7"), the month is 1 to 12, and the year is two digits parsed as a number (a year
            // ending in 05 gives 5).
            payment.DraftDate = draftDate.ToDateString("yyyyMMdd");
            payment.DraftDay = draftDate.Day.ToString();
            payment.PaymentMonth = draftDate.Month;
            payment.PaymentYear = int.Parse(draftDate.ToString("yy"));
            return bankMaster;
        }

        private ICommand cancelCommand;
        /// <summary>
        /// Going back uses the base class helper, which acts only when nothing is busy.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new Command(async () => await NavigateBackWhenIdle());
        #endregion Commands
    }
}
