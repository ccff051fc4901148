/*
 * Lets the signed-in customer send a message or feedback to customer service. Init takes the page
 * title from the first argument, pre-fills the reply address from the customer's "EM" contact and
 * lists the customer's policy numbers. The send command validates the address and the message,
 * then posts a SendEmailRequest whose Type is chosen from the page title. A session timeout raises
 * the authentication error and other failures show the error popup. Success clears the message and
 * shows an alert; closing that alert, or Cancel, navigates back.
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
    /// Writes a message or feedback to customer service, optionally about one policy. Arg: the
    /// page title (e.g. "Share Feedback").
    /// </summary>
    public class SendEmailViewModel : BaseViewModel
    {
        #region Constants
        // The kinds of message the e-mail service takes (SendEmailRequest.Type).
        private const int MESSAGE_EMAIL_TYPE = 1;
        /// <summary>
        /// FEEDBACK_EMAIL_TYPE is chosen only when PageHeader is exactly "Share Feedback"; every
        /// other title sends MESSAGE_EMAIL_TYPE.
        /// </summary>
        private const int FEEDBACK_EMAIL_TYPE = 2;
        #endregion Constants

        #region Private Members
        private string fromEmail;
        private string fromEmailError;
        /// <summary>
        /// Policy numbers from the signed-in customer's policies; the selected one goes into the
        /// request.
        /// </summary>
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
            // Without a valid first argument the title falls back to "Send Message", which also
            // selects the plain message type.
            PageHeader = args.HasValidItem(true) ? args[0].ToString() : "Send Message";
            PageHeaderLeftButton = "navigate_back_icon.png";

            var customer = BusinessFacade.Instance.CurrentCustomer;
            FromEmail = GetContactInfo(customer, "EM");
            // A null customer or null policy list gives an empty list, so the view gets an empty
            // list and not null.
            PolicyNumberList = customer?.PolicyList?.Select(p => p.PolicyNumber).ToList() ?? new List<string>();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.SendEmailView;
            // The screen is logged under the page title, so messages and feedback are counted
            // separately.
            AnalyticsService.LogScreenToGoogleAnalytics(PageHeader);
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand sendCommand;
        public ICommand SendCommand => sendCommand ??= new Command<object>(async (parameter) => await ExecuteSendCommand(parameter));

        /// <summary>
        /// Checks the reply address and the message, then sends them to customer service (a
        /// feedback when the page was opened as "Share Feedback"); the sent alert goes back when
        /// closed.
        /// </summary>
        private async Task ExecuteSendCommand(object parameter)
        {
            // IsBusy is set for the whole request below, so a repeated tap returns at once.
            if (Navigator.IsBusy)
            {
                return;
            }

            // Both errors are computed before the return, so both can show together.
            FromEmailError = IsEmailAddress(FromEmail)
                ? string.Empty : "Please enter a valid Email ID";
            MessageError = string.IsNullOrWhiteSpace(Message) ? "Please enter your message" : string.Empty;
            // The network is checked only after both fields pass.
            if (!string.IsNullOrEmpty(FromEmailError) || !string.IsNullOrEmpty(MessageError) || !IsNetworkAvailable(true))
            {
                return;
            }

            // Logged before the request, so failed sends are counted too.
            AnalyticsService.LogEventsToGoogleAnalytics("Send", PageHeader, PageHeader + " - Send");
            Navigator.IsBusy = IsLoading = true;
            try
            {
                var request = new SendEmailRequest
                {
                    CustomerId = BusinessFacade.Instance.CurrentCustomer?.PartyId,
                    PolicyNumber = SelectedPolicyNumber ?? string.Empty,
                    Type = PageHeader == "Share Feedback" ? FEEDBACK_EMAIL_TYPE : MESSAGE_EMAIL_TYPE,
                    FromMailAddress = FromEmail.Trim(),
                    MailMessage = Message.Trim()
                };
                // Both text fields are trimmed in the request body but not in the bound
                // properties.
                var response = await CustomerManagerHandler.SendEmail(request);
                if (response == null || !response.IsSuccess)
                {
                    // The session-timeout text gets the authentication error; every other failure,
                    // including a null response, gets the general error popup.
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

                // The message is cleared only on success, so a failed send keeps the text for
                // another try.
                Message = string.Empty;
                DisplayAlertPopup("tick_large.png", "Message Sent", "Thank you. Our customer service will reply to your e-mail address.", true);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; no error popup is shown.
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        /// <summary>
        /// The only alert here says the message was sent: closing it goes back.
        /// </summary>
        protected override async void ExecuteCloseAlertPopupCommand()
        {
            base.ExecuteCloseAlertPopupCommand();
            // The base handler runs first, then the page goes back.
            await NavigateBackWhenIdle();
        }

        private ICommand cancelCommand;
        /// <summary>
        /// Cancel takes the same back path as closing the sent alert.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new Command(async () => await NavigateBackWhenIdle());
        #endregion Commands
    }
}
