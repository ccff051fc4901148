/*
 * Lists the payments that can still get an automatic payment. Init fetches the payment list and
 * turns a session timeout into the session alert and any other failure into the error alert. On
 * success it keeps only the entries that have no automatic payment yet and allow setting one up,
 * and the loader is cleared on every path. Picking an entry marks it as a new automatic payment
 * and opens the payment page with it.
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
    /// Lists the payments whose automatic payment can be set up (none yet, and allowed) and opens
    /// the payment page for the one picked, as a new automatic payment.
    /// </summary>
    public class AutoPaymentViewModel : BaseViewModel
    {
        #region Private Members
        private List<PaymentInfo> autoPaymentList;
        private bool hasAutoPayments;
        #endregion Private Members

        #region Properties
        public List<PaymentInfo> AutoPaymentList { get => autoPaymentList; set { autoPaymentList = value; OnPropertyChanged(nameof(AutoPaymentList)); } }
        public bool HasAutoPayments { get => hasAutoPayments; set { hasAutoPayments = value; OnPropertyChanged(nameof(HasAutoPayments)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// async void, so the list fills in after Init returns and reaches the view through
        /// PropertyChanged.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeader = "Auto Payment";
                PageHeaderLeftButton = "navigate_back_icon.png";
                IsLoading = true;

                var response = await PaymentHandler.GetPaymentInfoList();
                // A null response has no ErrorMessage, so DisplayError falls back to the generic
                // text.
                if (response == null || !response.IsSuccess)
                {
                    if (response?.ErrorMessage == SESSION_TIMEOUT)
                    {
                        DisplayAuthenticationError = true;
                    }
                    else
                    {
                        ErrorMessage = response?.ErrorMessage;
                        DisplayError = true;
                    }
                    return;
                }

                // Example: of three payments, one already automatic and one not allowed, only the
                // third is listed. A null result gives an empty list and HasAutoPayments false.
                AutoPaymentList = response.Result?.Where(item => !item.IsAutoPayment && item.SetupAutoPaymentAllowed).ToList() ?? new List<PaymentInfo>();
                HasAutoPayments = AutoPaymentList.Any();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Runs on the early return too, so the loader never stays up after a failed fetch.
                IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.AutoPaymentView;
            AnalyticsService.LogScreenToGoogleAnalytics("Auto Payment Selection");
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand selectAutoPaymentCommand;
        /// <summary>
        /// Parameter: the PaymentInfo picked.
        /// </summary>
        public ICommand SelectAutoPaymentCommand => selectAutoPaymentCommand ??= new Command<object>(async (parameter) =>
        {
            if (parameter is not PaymentInfo paymentInfo || Navigator.IsBusy)
            {
                return;
            }
            // The flag is set on the listed object itself, so the entry still carries it if the
            // user comes back to this page.
            paymentInfo.IsNewAutoPayment = true;
            await Navigator.NavigateTo(PageName.ProcessPaymentView, paymentInfo, "make-payment");
        });
        #endregion Commands
    }
}
