/*
 * Fills a payment confirmation page from navigation arguments and returns the user to the landing
 * page when it is closed. Init casts the arguments into CurrentPaymentInfo, the date, type, due
 * amount and the new-auto-payment flag, then calls FillPageProperties. FillPageProperties turns
 * the IsMakePayment, IsRecurringPayment and isNewAutoPayment flags into the header, titles, detail
 * rows and note. The close command shares the app-wide Navigator.IsBusy flag with other screens
 * and clears cached payment data before navigating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Graphics;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Confirmation page shown after a one-time payment or after an auto payment is set up or
    /// updated.
    /// </summary>
    public class PaymentSuccessViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Set only from the optional fifth Init argument and read only in FillPageProperties,
        /// where it picks between set-up and updated wording.
        /// </summary>
        private bool isNewAutoPayment;
        /// <summary>
        /// Kept as the string passed in, without parsing, and shown as the value of the first
        /// detail row.
        /// </summary>
        private string paymentDate;

        private string successTitle;

        public string SuccessTitle
        {
            get => successTitle;
            set
            {
                successTitle = value;
                OnPropertyChanged(nameof(SuccessTitle));
            }
        }

        private string primaryPaymentTitle;

        public string PrimaryPaymentTitle
        {
            get => primaryPaymentTitle;
            set
            {
                primaryPaymentTitle = value;
                OnPropertyChanged(nameof(PrimaryPaymentTitle));
            }
        }

        private PaymentInfo currentPaymentInfo;
        public PaymentInfo CurrentPaymentInfo
        {
            get => currentPaymentInfo;
            set
            {
                currentPaymentInfo = value;
                OnPropertyChanged(nameof(CurrentPaymentInfo));
            }
        }

        private string paymentDueAmount;

        public string PaymentDueAmount
        {
            get => paymentDueAmount;
            set
            {
                paymentDueAmount = value;
                OnPropertyChanged(nameof(PaymentDueAmount));
            }
        }

        private string paymentType;
        public string PaymentType
        {
            get => paymentType;
            set
            {
                paymentType = value;
                OnPropertyChanged(nameof(PaymentType));
            }
        }

        /// <summary>
        /// Label-to-value rows for the primary payment section; each label is added at most once
        /// per page fill, so Dictionary.Add does not throw on a duplicate key.
        /// </summary>
        private Dictionary<string, string> primaryPaymentDetails;

        public Dictionary<string, string> PrimaryPaymentDetails
        {
            get => primaryPaymentDetails;
            set
            {
                primaryPaymentDetails = value;
                OnPropertyChanged(nameof(PrimaryPaymentDetails));
            }
        }

        private bool isAutoPaymentNoteVisible;

        public bool IsAutoPaymentNoteVisible
        {
            get => isAutoPaymentNoteVisible;
            set
            {
                isAutoPaymentNoteVisible = value;
                OnPropertyChanged(nameof(IsAutoPaymentNoteVisible));
            }
        }

        private string autoPaymentNote;
        public string AutoPaymentNote
        {
            get => autoPaymentNote;
            set
            {
                autoPaymentNote = value;
                OnPropertyChanged(nameof(AutoPaymentNote));
            }
        }
        #endregion

        #region Overriden Methods
        public override void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                IsLoading = true;
                PaymentsImage = "dollar_white.png";
                PaymentsColor = Color.FromArgb("#FFFFFF");
                AccessbilityPayments = "Payments link selected 2 of 3";

                // Expected args: PaymentInfo, date string, payment type string, due amount string,
                // and an optional bool for a new auto payment. A wrong type throws and is only
                // logged.
                if (!args.HasValidItem(true)) return;

                CurrentPaymentInfo = (PaymentInfo)args[0];
                paymentDate = (string)args[1];

                PaymentType = ((string)args[2]).ToPascalCase();
                PaymentDueAmount = (string)args[3];

                // A missing fifth argument leaves isNewAutoPayment false, which shows the
                // "Updated" title and the "Scheduled Date" label.
                if (args.Count() > 4)
                {
                    isNewAutoPayment = (bool)args[4];
                }

                // Needs CurrentPaymentInfo and both fields already set, so it runs last; if any
                // cast above throws, the titles, rows and note stay unset.
                FillPageProperties();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Set again on every appearance, because the current page changes while the user
            // visits other screens.
            Navigator.CurrentPage = PageName.PaymentSuccess;
            AnalyticsService.LogScreenToGoogleAnalytics("Payments - Make Payment - 3 - Success");
        }

        private void FillPageProperties()
        {
            // A one-time payment gives "Payment", "Payment Success" and "One Time Payment"; an
            // auto payment with isNewAutoPayment true gives "Auto Payment", "Auto Payment Set up"
            // and "Auto Payment".
            PageHeader = CurrentPaymentInfo.IsMakePayment ? "Payment" : "Auto Payment";

            SuccessTitle = CurrentPaymentInfo.IsMakePayment ? "Payment Success" :
                            (isNewAutoPayment ? "Auto Payment Set up" : "Auto Payment Updated");

            PrimaryPaymentTitle = CurrentPaymentInfo.IsMakePayment ? "One Time Payment" : "Auto Payment";

            var primaryDetails = new Dictionary<string, string>();
            // One-time payments get a date row and, if present, a tax year row; auto payments get
            // a date row and a frequency row instead; both then get the three bank rows.
            if (CurrentPaymentInfo.IsMakePayment)
            {
                primaryDetails.Add("Scheduled Date", paymentDate);

                if (!string.IsNullOrWhiteSpace(CurrentPaymentInfo.TaxYear))
                {
                    primaryDetails.Add("Tax Year", CurrentPaymentInfo.TaxYear);
                }
            }
            else
            {
                // A new auto payment labels the date "Begins on"; an updated one reuses "Scheduled
                // Date".
                primaryDetails.Add(isNewAutoPayment ? "Begins on" : "Scheduled Date", paymentDate);
                primaryDetails.Add("Frequency", CurrentPaymentInfo.Frequency);
            }

            var accountNumber = CurrentPaymentInfo.AccountDetails.BankAccountNumber;
            // Only the last four digits are shown, e.g. "12345678" becomes "**** **** **** 5678".
            // An account number shorter than 4 characters makes Substring throw.
            var maskedAccountNumber = !string.IsNullOrWhiteSpace(accountNumber) ? "**** **** **** " + accountNumber.Substring(accountNumber.Length - 4) : string.Empty;
            // The stored account type goes through PaymentHandler to get the text shown on the
            // page.
            var accountType = PaymentHandler.GetBankAccountType(CurrentPaymentInfo.AccountDetails.AccountType);

            primaryDetails.Add("Bank Name", CurrentPaymentInfo.AccountDetails.EditBankName);
            primaryDetails.Add("Account Number", maskedAccountNumber);
            primaryDetails.Add("Account Type", accountType);

            // The dictionary is built in a local and assigned once, so bindings get a single
            // change notification for the complete set of rows.
            PrimaryPaymentDetails = primaryDetails;
            // The note shows for any auto payment, and for a one-time payment only when it is
            // recurring.
            IsAutoPaymentNoteVisible = !CurrentPaymentInfo.IsMakePayment || CurrentPaymentInfo.IsRecurringPayment;
            // Text is chosen by recurring or new, while visibility is chosen by payment kind. For
            // example, an updated auto payment that is not recurring shows the second wording, and
            // a non-recurring one-time payment sets the second wording but keeps the note hidden.
            AutoPaymentNote = CurrentPaymentInfo.IsRecurringPayment || isNewAutoPayment ? "Please note: Any payment that falls before the above mentioned date has to be done manually." :
                                            "Please note: Any payments due before the above mentioned date must be manually made as a one time payment.";
        }
        #endregion

        #region Commands
        private ICommand closePaymentSuccessCommand;
        public ICommand ClosePaymentSuccessCommand => closePaymentSuccessCommand ??= new Microsoft.Maui.Controls.Command(async () => await ExecuteClosePaymentSuccessCommand());

        private async Task ExecuteClosePaymentSuccessCommand()
        {
            // The busy flag is shared across the app, so a second tap, or a tap while another
            // screen's request runs, is ignored.
            if (Navigator.IsBusy) return;

            AnalyticsService.LogEventsToGoogleAnalytics("Close click", "Make Payment Success", "Payments - Make Payments - Success Close");
            Navigator.IsBusy = IsLoading = true;

            try
            {
                // Cached payment and bank data are cleared so the next screens load them again.
                // The demo user keeps its data, and this check is case-sensitive, unlike the one
                // on the login screen.
                if (!BusinessFacade.Instance.UserName.Equals("demo"))
                {
                    BusinessFacade.Instance.PaymentInfoList = null;
                    BusinessFacade.Instance.CurrentCustomer.BankMasterDetails = null;
                }

                // Navigation runs inside the try, so the finally block clears the busy flag even
                // if navigation throws.
                await Navigator.NavigateTo(PageName.LandingPage);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, false);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion
    }
}
