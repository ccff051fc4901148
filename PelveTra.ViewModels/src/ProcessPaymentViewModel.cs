/*
 * Drives the payment entry screen for a policy card. Init takes the card's PaymentInfo and decides
 * between a one-time payment and an automatic-payment setup. It then picks one amount layout,
 * clamps the payment date to the calendar range and builds the bank and recurring-schedule text.
 * The Continue command and the warning popups all pass through RunContinue, which blocks re-entry
 * with Navigator.IsBusy and runs ValidateAndContinue. That method checks amount, dates and bank in
 * order, verifies a newly entered account through PaymentHandler, raises the MEC and then the
 * lapse warning, and hands the prepared PaymentInfo to the confirmation page.
 * originalAccountDetails holds the account on file so the edit, error and leave paths can put it
 * back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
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
    /// Enters a payment (amount, date, bank, optional recurring schedule) or sets up and edits an automatic payment.
    /// </summary>
    public class ProcessPaymentViewModel : BaseViewModel
    {
        #region Private Members
        private string accountNumberError;
        private string accountTypeError;
        /// <summary>
        /// Holds plain strings boxed as objects for the account type picker.
        /// </summary>
        private List<object> accountTypeList;
        private FormattedString accountTypeText;
        private FormattedString bankDetails;
        private string bankVerificationError;
        private bool canChangePaymentDate;
        private bool canChoosePaymentFrequency;
        /// <summary>
        /// Set in two places: Init copies the closed-account flag into it, and VerifyBankAccount
        /// sets it true only when the account on file has a number to fall back to.
        /// </summary>
        private bool canSkipBankUpdate;
        /// <summary>
        /// The PaymentInfo handed in by Init; it is changed in place throughout and is the same
        /// object passed on to the confirmation page.
        /// </summary>
        private PaymentInfo currentPaymentInfo;
        private bool hasReturnedPayment;
        private string invalidError;
        private bool isAddBankLayoutVisible;
        private bool isAnnuityLoanPaymentViewVisible;
        private bool isBankErrorPopupVisible;
        private bool isBankVerificationErrorVisible;
        private bool isEFTAdditionalAmountViewVisible;
        private bool isEditBankLayoutVisible;
        private bool isInvalidErrorVisible;
        private bool isLapseWarningVisible;
        private bool isMECWarningPopupVisible;
        /// <summary>
        /// Starts true in automatic-payment mode and false for a one-time payment;
        /// ValidateAndContinue treats automatic-payment mode as recurring whatever this holds.
        /// </summary>
        private bool isOptedForRecurringPayment;
        private bool isRecurringSetupAllowed;
        private bool isSchedulePaymentViewVisible;
        private FormattedString lapseWarningMessage1;
        private FormattedString lapseWarningMessage2;
        private FormattedString mECWarningMessageText1;
        private FormattedString mECWarningMessageText2;
        private string paymentFrequency;
        private List<object> paymentFrequencyList;
        private string reTypeAccountNumberError;
        private FormattedString recurringPaymentMessage;
        private string returnedPaymentType;
        private string routingNumberError;
        #endregion Private Members

        #region Properties
        /// <summary>
        /// Every setter stores the value and raises OnPropertyChanged without comparing it to the
        /// old one, so assigning an equal value still notifies the bindings.
        /// </summary>
        public string AccountNumberError { get => accountNumberError; set { accountNumberError = value; OnPropertyChanged(nameof(AccountNumberError)); } }
        public string AccountTypeError { get => accountTypeError; set { accountTypeError = value; OnPropertyChanged(nameof(AccountTypeError)); } }
        public List<object> AccountTypeList { get => accountTypeList; set { accountTypeList = value; OnPropertyChanged(nameof(AccountTypeList)); } }
        public FormattedString AccountTypeText { get => accountTypeText; set { accountTypeText = value; OnPropertyChanged(nameof(AccountTypeText)); } }
        public FormattedString BankDetails { get => bankDetails; set { bankDetails = value; OnPropertyChanged(nameof(BankDetails)); } }
        public string BankVerificationError { get => bankVerificationError; set { bankVerificationError = value; OnPropertyChanged(nameof(BankVerificationError)); } }
        public bool CanChangePaymentDate { get => canChangePaymentDate; set { canChangePaymentDate = value; OnPropertyChanged(nameof(CanChangePaymentDate)); } }
        public bool CanChoosePaymentFrequency { get => canChoosePaymentFrequency; set { canChoosePaymentFrequency = value; OnPropertyChanged(nameof(CanChoosePaymentFrequency)); } }
        public bool CanSkipBankUpdate { get => canSkipBankUpdate; set { canSkipBankUpdate = value; OnPropertyChanged(nameof(CanSkipBankUpdate)); } }
        /// <summary>
        /// Replacing AccountDetails inside the same PaymentInfo does not go through this setter,
        /// which is why ExecuteEditBankCommand raises the change for this name itself.
        /// </summary>
        public PaymentInfo CurrentPaymentInfo { get => currentPaymentInfo; set { currentPaymentInfo = value; OnPropertyChanged(nameof(CurrentPaymentInfo)); } }
        public bool HasReturnedPayment { get => hasReturnedPayment; set { hasReturnedPayment = value; OnPropertyChanged(nameof(HasReturnedPayment)); } }
        public string InvalidError { get => invalidError; set { invalidError = value; OnPropertyChanged(nameof(InvalidError)); } }
        public bool IsAddBankLayoutVisible { get => isAddBankLayoutVisible; set { isAddBankLayoutVisible = value; OnPropertyChanged(nameof(IsAddBankLayoutVisible)); } }
        public bool IsAnnuityLoanPaymentViewVisible { get => isAnnuityLoanPaymentViewVisible; set { isAnnuityLoanPaymentViewVisible = value; OnPropertyChanged(nameof(IsAnnuityLoanPaymentViewVisible)); } }
        public bool IsBankErrorPopupVisible { get => isBankErrorPopupVisible; set { isBankErrorPopupVisible = value; OnPropertyChanged(nameof(IsBankErrorPopupVisible)); } }
        public bool IsBankVerificationErrorVisible { get => isBankVerificationErrorVisible; set { isBankVerificationErrorVisible = value; OnPropertyChanged(nameof(IsBankVerificationErrorVisible)); } }
        public bool IsEFTAdditionalAmountViewVisible { get => isEFTAdditionalAmountViewVisible; set { isEFTAdditionalAmountViewVisible = value; OnPropertyChanged(nameof(IsEFTAdditionalAmountViewVisible)); } }
        public bool IsEditBankLayoutVisible { get => isEditBankLayoutVisible; set { isEditBankLayoutVisible = value; OnPropertyChanged(nameof(IsEditBankLayoutVisible)); } }
        public bool IsInvalidErrorVisible { get => isInvalidErrorVisible; set { isInvalidErrorVisible = value; OnPropertyChanged(nameof(IsInvalidErrorVisible)); } }
        public bool IsLapseWarningVisible { get => isLapseWarningVisible; set { isLapseWarningVisible = value; OnPropertyChanged(nameof(IsLapseWarningVisible)); } }
        public bool IsMECWarningPopupVisible { get => isMECWarningPopupVisible; set { isMECWarningPopupVisible = value; OnPropertyChanged(nameof(IsMECWarningPopupVisible)); } }
        public bool IsOptedForRecurringPayment { get => isOptedForRecurringPayment; set { isOptedForRecurringPayment = value; OnPropertyChanged(nameof(IsOptedForRecurringPayment)); } }
        public bool IsRecurringSetupAllowed { get => isRecurringSetupAllowed; set { isRecurringSetupAllowed = value; OnPropertyChanged(nameof(IsRecurringSetupAllowed)); } }
        public bool IsSchedulePaymentViewVisible { get => isSchedulePaymentViewVisible; set { isSchedulePaymentViewVisible = value; OnPropertyChanged(nameof(IsSchedulePaymentViewVisible)); } }
        public FormattedString LapseWarningMessage1 { get => lapseWarningMessage1; set { lapseWarningMessage1 = value; OnPropertyChanged(nameof(LapseWarningMessage1)); } }
        public FormattedString LapseWarningMessage2 { get => lapseWarningMessage2; set { lapseWarningMessage2 = value; OnPropertyChanged(nameof(LapseWarningMessage2)); } }
        public FormattedString MECWarningMessageText1 { get => mECWarningMessageText1; set { mECWarningMessageText1 = value; OnPropertyChanged(nameof(MECWarningMessageText1)); } }
        public FormattedString MECWarningMessageText2 { get => mECWarningMessageText2; set { mECWarningMessageText2 = value; OnPropertyChanged(nameof(MECWarningMessageText2)); } }
        /// <summary>
        /// Holds one of the display strings in PaymentFrequencyList; Init falls back to the first
        /// entry when the card's frequency is not in the list.
        /// </summary>
        public string PaymentFrequency { get => paymentFrequency; set { paymentFrequency = value; OnPropertyChanged(nameof(PaymentFrequency)); } }
        public List<object> PaymentFrequencyList { get => paymentFrequencyList; set { paymentFrequencyList = value; OnPropertyChanged(nameof(PaymentFrequencyList)); } }
        public string ReTypeAccountNumberError { get => reTypeAccountNumberError; set { reTypeAccountNumberError = value; OnPropertyChanged(nameof(ReTypeAccountNumberError)); } }
        public FormattedString RecurringPaymentMessage { get => recurringPaymentMessage; set { recurringPaymentMessage = value; OnPropertyChanged(nameof(RecurringPaymentMessage)); } }
        public string ReturnedPaymentType { get => returnedPaymentType; set { returnedPaymentType = value; OnPropertyChanged(nameof(ReturnedPaymentType)); } }
        public string RoutingNumberError { get => routingNumberError; set { routingNumberError = value; OnPropertyChanged(nameof(RoutingNumberError)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Args: the PaymentInfo of the card and "make-payment". A card opened for an automatic
        /// payment (IsMakePayment false) sets one up when the policy has none yet.
        /// </summary>
        public override void Init(params object[] args)
        {
            // Any exception during setup is logged and swallowed, leaving the page with whatever
            // was set before it.
            try
            {
                base.Init(args);
                PageHeaderLeftButton = "navigate_back_icon.png";
                PaymentsImage = "dollar_white.png";
                PaymentsColor = Color.FromArgb("#FFFFFF");
                AccessbilityPayments = "Payments link selected 2 of 3";
                // On bad arguments CurrentPaymentInfo stays null; UpdateRecurringPaymentMessage
                // and SetupRecurringPaymentUI check for that and return early.
                if (!args.HasValidItem(true) || args[0] is not PaymentInfo paymentInfo)
                {
                    return;
                }

                // The home page's auto-payment card asks for a new automatic payment by
                // IsNewAutoPayment alone.
                if (paymentInfo.IsNewAutoPayment)
                {
                    paymentInfo.IsMakePayment = false;
                }
                // In automatic-payment mode, a policy that already has an automatic payment is
                // edited and any other gets a new one. A card sent with IsNewAutoPayment true
                // therefore always lands in this branch, but the flag can end up false if the
                // policy already drafts.
                if (!paymentInfo.IsMakePayment)
                {
                    paymentInfo.IsNewAutoPayment = !paymentInfo.IsAutoPayment;
                }
                PageHeader = paymentInfo.IsMakePayment ? "Make a Payment" : "Auto Payment";
                HasReturnedPayment = paymentInfo.HasReturnedPayment;
                ReturnedPaymentType = paymentInfo.ReturnedPaymentType;

                // Resets the amount choice to the due amount each time the page opens, so an
                // earlier other-amount entry does not carry over.
                paymentInfo.NewPaymentAmount = string.Empty;
                paymentInfo.IsOtherAmount = paymentInfo.IsInterestAmount = false;
                paymentInfo.IsDueAmount = true;
                // Guarantees a non-null AccountDetails, so the later IsUpdated and field reads on
                // it need no null checks.
                paymentInfo.AccountDetails ??= new BankAccountDetails();
                // Set before the card is bound: the account type picker clears a choice that is
                // not in its list.
                AccountTypeList = new List<object> { "Checking", "Savings" };
                // Keeps the same reference as the card; ExecuteEditBankCommand swaps in a new
                // object instead of changing this one, so the account on file stays intact.
                originalAccountDetails = paymentInfo.AccountDetails;
                CurrentPaymentInfo = paymentInfo;

                // One layout for the amount: loan interest or due or other amount for a loan with
                // interest due, an additional amount on top of an automatic draft, else due or
                // other amount.
                IsAnnuityLoanPaymentViewVisible = paymentInfo.IsMakePayment && paymentInfo.PaymentType == "LOAN DUE" && (paymentInfo.HasLoanInterestPayment || paymentInfo.IsLSWAnnuityLoan);
                // Exactly one of the three layout flags ends up true. Example: a make-payment card
                // with IsAutoPayment true and PaymentType other than "LOAN DUE" gets the
                // additional-amount view and not the schedule view.
                IsEFTAdditionalAmountViewVisible = paymentInfo.IsMakePayment && paymentInfo.IsAutoPayment && !IsAnnuityLoanPaymentViewVisible;
                IsSchedulePaymentViewVisible = !IsAnnuityLoanPaymentViewVisible && !IsEFTAdditionalAmountViewVisible;

                // After the 4 pm cut-off a payment can no longer be drafted today.
                CalendarMinimumDate = BusinessFacade.Instance.IsPastFourPMToday ? DateTime.Today.AddDays(1) : DateTime.Today;
                // The one-time payment window is 30 days from the minimum date; if the minimum is
                // tomorrow, the last allowed date is 31 days from today.
                otpMaxDate = CalendarMinimumDate.AddDays(30);
                CanChangePaymentDate = true;
                var draftDate = paymentInfo.DraftDay.ToDate();
                // In automatic-payment mode an existing draft day is kept when it is on or after
                // the minimum date. A one-time payment, or a draft day that has passed, starts at
                // the minimum date instead.
                paymentInfo.ScheduledPaymentDate = (!paymentInfo.IsMakePayment && draftDate >= CalendarMinimumDate ? draftDate : CalendarMinimumDate).ToDateString("MM/dd/yyyy");
                // The first draft starts on the payment date; UpdateRecurringPaymentMessage and
                // SetupRecurringPaymentUI may move it later.
                paymentInfo.DraftDate = paymentInfo.ScheduledPaymentDate;

                // The four codes are turned into display strings, so PaymentFrequency and the
                // frequency later written to the card are display strings, not codes.
                PaymentFrequencyList = new[] { "12", "4", "2", "1" }.Select(value => (object)Helpers.GetPaymentFrequency(value, true)).ToList();
                // A traditional policy drafts at its billing frequency; other policies choose.
                CanChoosePaymentFrequency = paymentInfo.SystemCode?.Trim().ToUpper() != "INS" || string.IsNullOrWhiteSpace(paymentInfo.Frequency);
                // Contains compares by string value, so the card's Frequency must match a display
                // string exactly, case included, or the first entry is used.
                PaymentFrequency = PaymentFrequencyList.Contains(paymentInfo.Frequency) ? paymentInfo.Frequency : (string)PaymentFrequencyList[0];
                // Always allowed in automatic-payment mode; for a one-time payment only when setup
                // is permitted and no automatic payment exists yet.
                IsRecurringSetupAllowed = !paymentInfo.IsMakePayment || (paymentInfo.SetupAutoPaymentAllowed && !paymentInfo.IsAutoPayment);
                IsOptedForRecurringPayment = !paymentInfo.IsMakePayment;

                // Must run after CurrentPaymentInfo is assigned, since SetupBankDetails reads the
                // account from it.
                SetupBankDetails();
                // A closed account on file is shown first, with the choice to edit it.
                IsBankErrorPopupVisible = CanSkipBankUpdate = paymentInfo.BankMasterDetails?.Payors?.FirstOrDefault()?.Wallets?.FirstOrDefault()?.IsClosed == true;
                // Passes false so the DraftDate set above is kept rather than copied from the
                // payment date again.
                UpdateRecurringPaymentMessage(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// A bank account entered but not verified is dropped, so the card keeps the one on file.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Restores only when AccountDetails exists and IsUpdated is false; an account verified
            // on this page stays on the card after the page closes.
            if (CurrentPaymentInfo?.AccountDetails?.IsUpdated == false && originalAccountDetails != null)
            {
                CurrentPaymentInfo.AccountDetails = originalAccountDetails;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Records this page as current before the analytics call; the same screen name is
            // logged in both payment modes.
            Navigator.CurrentPage = PageName.ProcessPaymentView;
            AnalyticsService.LogScreenToGoogleAnalytics("Payments - Make Payment - 1 - Payment");
        }
        #endregion Overridable Methods

        #region Payment Methods
        /// <summary>
        /// Last date a one-time payment can be scheduled for.
        /// </summary>
        public DateTime otpMaxDate = DateTime.Today.AddDays(30);

        /// <summary>
        /// The bank account on file, kept while a new one is entered.
        /// </summary>
        private BankAccountDetails originalAccountDetails;

        private ICommand dueAmountSelectedCommand;
        /// <summary>
        /// The command is created on first read and cached in the field, so the binding gets the
        /// same instance every time.
        /// </summary>
        public ICommand DueAmountSelectedCommand => dueAmountSelectedCommand ??= new Command<object>(async (parameter) => await ExecuteDueAmountSelectedCommand(parameter));

        private Task ExecuteDueAmountSelectedCommand(object parameter)
        {
            // Clears the typed amount and the other-amount flag so GetPaymentAmount no longer
            // takes the other-amount branch.
            CurrentPaymentInfo.NewPaymentAmount = string.Empty;
            CurrentPaymentInfo.IsOtherAmount = false;
            CurrentPaymentInfo.IsDueAmount = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Tells when the recurring payments start and how often. A new payment date moves the
        /// first draft with it until the draft date is chosen apart.
        /// </summary>
        public void UpdateRecurringPaymentMessage(bool paymentDateChanged)
        {
            if (CurrentPaymentInfo == null)
            {
                return;
            }

            // Only automatic-payment mode ties the first draft to the payment date; a one-time
            // payment with the recurring switch on keeps its own DraftDate.
            if (paymentDateChanged && !CurrentPaymentInfo.IsMakePayment)
            {
                CurrentPaymentInfo.DraftDate = CurrentPaymentInfo.ScheduledPaymentDate;
            }

            var message = new FormattedString();
            message.Spans.Add(GetRegularTextSpan("Your ", "#3F403C", 12));
            // The message reads "Your <frequency> automatic payments will be drafted starting
            // <DraftDate>.", with the frequency display string lower-cased.
            message.Spans.Add(GetBoldTextSpan(PaymentFrequency?.ToLower(), "#3F403C", 12));
            message.Spans.Add(GetRegularTextSpan(" automatic payments will be drafted starting ", "#3F403C", 12));
            message.Spans.Add(GetBoldTextSpan(CurrentPaymentInfo.DraftDate, "#3F403C", 12));
            message.Spans.Add(GetRegularTextSpan(".", "#3F403C", 12));
            RecurringPaymentMessage = message;
        }

        /// <summary>
        /// The recurring switch was toggled: the first draft defaults to the payment date.
        /// </summary>
        public void SetupRecurringPaymentUI()
        {
            if (CurrentPaymentInfo == null)
            {
                return;
            }

            // When the switch is turned on and the draft date is before the minimum date, for
            // example a stale draft day, it resets to the payment date. Turning the switch off
            // only rebuilds the message.
            if (IsOptedForRecurringPayment && CurrentPaymentInfo.DraftDate.ToDate() < CalendarMinimumDate)
            {
                CurrentPaymentInfo.DraftDate = CurrentPaymentInfo.ScheduledPaymentDate;
            }
            UpdateRecurringPaymentMessage(false);
        }

        private void SetupBankDetails()
        {
            var accountDetails = CurrentPaymentInfo.AccountDetails;
            // The edit form is hidden on every call, so this also closes it after
            // ExecuteBankErrorContinueCommand restores the account on file.
            IsEditBankLayoutVisible = false;
            IsAddBankLayoutVisible = string.IsNullOrWhiteSpace(accountDetails?.BankAccountNumber);
            // With no account number only the add layout shows, and BankDetails and
            // AccountTypeText keep whatever they held before.
            if (IsAddBankLayoutVisible)
            {
                return;
            }

            var bankDetails = new FormattedString();
            // Shows the bank name followed by the masked account number from
            // Helpers.MaskAccountNumber.
            bankDetails.Spans.Add(GetBoldTextSpan(accountDetails.EditBankName + " ", "#3F403C"));
            bankDetails.Spans.Add(GetRegularTextSpan(Helpers.MaskAccountNumber(accountDetails.BankAccountNumber), "#3F403C"));
            BankDetails = bankDetails;
            var accountTypeText = new FormattedString();
            accountTypeText.Spans.Add(GetRegularTextSpan("Account Type: ", "#6C6F70", 12));
            accountTypeText.Spans.Add(GetBoldTextSpan(PaymentHandler.GetBankAccountType(accountDetails.AccountType), "#3F403C", 12));
            AccountTypeText = accountTypeText;
        }

        /// <summary>
        /// The amount chosen: another amount, the loan interest or the amount due.
        /// </summary>
        private string GetPaymentAmount()
        {
            // Takes the other amount first, then the loan interest, then the amount due, by the
            // flags on the card.
            var amount = CurrentPaymentInfo.IsOtherAmount ? CurrentPaymentInfo.NewPaymentAmount
                : CurrentPaymentInfo.IsInterestAmount ? CurrentPaymentInfo.LoanInterestAmount : CurrentPaymentInfo.PaymentDueAmount;
            // Parses with currency style and invariant culture after trimming; an amount such as
            // "1,250.50" gives 1250.50, which is then formatted. Empty, unparsable, zero or
            // negative input returns null, which ValidateAndContinue reports as an invalid amount.
            return decimal.TryParse(amount?.TrimSpecialCharacters(false, true), NumberStyles.Currency, CultureInfo.InvariantCulture, out var value) && value > decimal.Zero
                ? value.ToAmountFormat() : null;
        }

        private bool ValidateBankEntries()
        {
            var details = CurrentPaymentInfo.AccountDetails;
            // The routing number must be exactly 9 digits after trimming: " 123456789 " passes and
            // "12345678" fails.
            RoutingNumberError = details.BankRoutingNumber?.Trim().Length == 9 && details.BankRoutingNumber.Trim().All(char.IsDigit) ? string.Empty : "Please enter a valid routing number.";
            // The account number must be 4 to 17 digits after trimming.
            AccountNumberError = details.BankAccountNumber?.Trim().Length is >= 4 and <= 17 && details.BankAccountNumber.Trim().All(char.IsDigit) ? string.Empty : "Please enter a valid account number.";
            // The re-typed number is compared after trimming; two nulls also match, but the
            // account number check above fails in that case.
            ReTypeAccountNumberError = details.ReTypeAccountNumber?.Trim() == details.BankAccountNumber?.Trim() ? string.Empty : "Account numbers do not match.";
            AccountTypeError = string.IsNullOrWhiteSpace(details.AccountType) ? "Please select an account type." : string.Empty;
            // All four errors are assigned before this check, so every field shows its message at
            // once; the result is true only when all four are empty.
            return string.IsNullOrEmpty(RoutingNumberError) && string.IsNullOrEmpty(AccountNumberError)
                   && string.IsNullOrEmpty(ReTypeAccountNumberError) && string.IsNullOrEmpty(AccountTypeError);
        }

        /// <summary>
        /// Looks the bank up by its routing number and verifies the account. A hard stop shows the
        /// verification error; a soft stop, or the service being down, offers to keep the account
        /// on file. Returns whether the new account may be used.
        /// </summary>
        private async Task<bool> VerifyBankAccount()
        {
            var details = CurrentPaymentInfo.AccountDetails;
            // The bank name is looked up by routing number first; a name found replaces
            // EditBankName, otherwise the previous name stays. ValidateAndContinue runs
            // ValidateBankEntries first, so the routing number here is a 9-digit string.
            var bankNameResponse = await PaymentHandler.GetBankNameInfo(details.BankRoutingNumber.Trim());
            var bankName = bankNameResponse?.Result?.Banks?.FirstOrDefault()?.BankName;
            if (!string.IsNullOrWhiteSpace(bankName))
            {
                details.EditBankName = bankName;
            }

            // Sends the trimmed numbers and the account type code from
            // PaymentHandler.GetBankAccountTypeCode.
            var response = await PaymentHandler.VerifyBankAccount(new VerifyBankAccountRequest
            {
                RoutingNumber = details.BankRoutingNumber.Trim(),
                AccountNumber = details.BankAccountNumber.Trim(),
                AccountType = PaymentHandler.GetBankAccountTypeCode(details.AccountType)
            });
            // On success the name from verification overrides the looked-up one. IsUpdated true
            // marks the account as verified, so OnDisappearing keeps it and a later Continue does
            // not verify it again.
            if (response.IsSuccess)
            {
                details.EditBankName = response.Result.BankName;
                details.IsUpdated = true;
                return true;
            }

            // The down code or a soft-stop code opens the bank popup; keeping the old account is
            // offered only when the account on file has a number.
            if (response.ErrorMessage == "GIACT-DOWN" || Constants.ResponseCode.BANK_RESPONSE_SOFT_STOP_CODES.Contains(response.ErrorMessage))
            {
                CanSkipBankUpdate = !string.IsNullOrWhiteSpace(originalAccountDetails?.BankAccountNumber);
                IsBankErrorPopupVisible = true;
                return false;
            }

            // Any other failure is a hard stop, shown with the service's message or the generic
            // one when it sends none.
            BankVerificationError = response.ErrorMessage ?? GENERIC_ERROR_MESSAGE;
            IsBankVerificationErrorVisible = true;
            return false;
        }

        /// <summary>
        /// Checks the payment and shows the MEC and lapse warnings before the confirmation page.
        /// </summary>
        private async Task ValidateAndContinue(bool isMECChecked, bool isLapseChecked)
        {
            // The checks below run in order and the first failure sets InvalidError and returns,
            // so only one error shows at a time.
            InvalidError = string.Empty;
            var amount = GetPaymentAmount();
            if (amount == null)
            {
                InvalidError = "Please enter a valid payment amount.";
                return;
            }

            var paymentDate = CurrentPaymentInfo.ScheduledPaymentDate.ToDate();
            // A one-time payment must fall between the minimum date and otpMaxDate;
            // automatic-payment mode has only the lower bound.
            if (paymentDate.Date < CalendarMinimumDate.Date || (CurrentPaymentInfo.IsMakePayment && paymentDate.Date > otpMaxDate.Date))
            {
                // Choosing today after the cut-off gets its own message; any other out-of-range
                // date gets the general one.
                InvalidError = BusinessFacade.Instance.IsPastFourPMToday && paymentDate.Date == DateTime.Today
                    ? "Payments made after 4 PM are drafted the next business day. Please choose another date."
                    : "Please choose a valid payment date.";
                return;
            }

            // Recurring means automatic-payment mode or a one-time payment with the recurring
            // switch on.
            var isRecurring = !CurrentPaymentInfo.IsMakePayment || IsOptedForRecurringPayment;
            if (isRecurring && CurrentPaymentInfo.DraftDate.ToDate().Date < CalendarMinimumDate.Date)
            {
                InvalidError = "Please choose a valid draft date.";
                return;
            }

            // A card without any account cannot continue until one is added through the edit form.
            if (IsAddBankLayoutVisible)
            {
                InvalidError = "Please add a bank account.";
                return;
            }

            // A new account is validated and verified only while still unverified. The
            // short-circuit skips the service call when the fields are invalid, and a failed
            // verification has already set its popup or error.
            if (IsEditBankLayoutVisible && !CurrentPaymentInfo.AccountDetails.IsUpdated)
            {
                if (!ValidateBankEntries() || !await VerifyBankAccount())
                {
                    return;
                }
            }

            // The policy is matched by number; with no match the MEC limit is zero and the lapse
            // check is skipped, so both warnings are bypassed.
            var policy = BusinessFacade.Instance.CurrentCustomer.PolicyList.FirstOrDefault(item => item.PolicyNumber == CurrentPaymentInfo.PolicyNumber);
            // Parses the formatted amount again to compare it with the MEC limit.
            decimal.TryParse(amount, NumberStyles.Currency, CultureInfo.InvariantCulture, out var amountValue);
            var mecLimit = policy?.PolicyDetails?.MECAdditionalTaxFreePremiumLimit ?? decimal.Zero;
            // With a limit of 5000.00 and an amount of 6000.00 the popup shows and Continue stops;
            // MECContinueCommand runs this again with isMECChecked true to pass this step.
            if (!isMECChecked && mecLimit > decimal.Zero && amountValue > mecLimit)
            {
                var mecMessage = new FormattedString();
                mecMessage.Spans.Add(GetRegularTextSpan("The amount you entered is more than ", "#3F403C"));
                mecMessage.Spans.Add(GetBoldTextSpan(mecLimit.ToAmountFormat(), "#3F403C"));
                mecMessage.Spans.Add(GetRegularTextSpan(", the most your policy can take without becoming a Modified Endowment Contract (MEC).", "#3F403C"));
                MECWarningMessageText1 = mecMessage;
                var mecMessage2 = new FormattedString();
                mecMessage2.Spans.Add(GetRegularTextSpan("Go back to change the amount, or continue with it.", "#3F403C"));
                MECWarningMessageText2 = mecMessage2;
                IsMECWarningPopupVisible = true;
                return;
            }

            // A premium paid after its due date may let a life policy lapse.
            var dueDate = CurrentPaymentInfo.PaymentDate;
            // Applies only to premium payments on life policies with a known due date (not
            // DateTime.MinValue) and a payment date after it.
            if (!isLapseChecked && CurrentPaymentInfo.IsPremiumPayment && policy != null && policy.IsLife
                && dueDate != DateTime.MinValue && paymentDate.Date > dueDate.Date)
            {
                var lapseMessage = new FormattedString();
                lapseMessage.Spans.Add(GetRegularTextSpan("The payment date you chose is after your premium due date of ", "#3F403C"));
                lapseMessage.Spans.Add(GetBoldTextSpan(dueDate.ToDateString("MM/dd/yyyy"), "#3F403C"));
                lapseMessage.Spans.Add(GetRegularTextSpan(".", "#3F403C"));
                LapseWarningMessage1 = lapseMessage;
                var lapseMessage2 = new FormattedString();
                lapseMessage2.Spans.Add(GetRegularTextSpan("Your policy may lapse if the payment is not received by the end of its grace period.", "#3F403C"));
                LapseWarningMessage2 = lapseMessage2;
                IsLapseWarningVisible = true;
                return;
            }

            // The display text of the account is rebuilt only for a newly verified account;
            // otherwise the card's existing BankAccount text is kept.
            if (CurrentPaymentInfo.AccountDetails.IsUpdated)
            {
                CurrentPaymentInfo.BankAccount = CurrentPaymentInfo.AccountDetails.EditBankName + " " + Helpers.MaskAccountNumber(CurrentPaymentInfo.AccountDetails.BankAccountNumber)
                                                 + " " + PaymentHandler.GetBankAccountType(CurrentPaymentInfo.AccountDetails.AccountType);
            }
            // Set only for a one-time payment that also starts recurring drafts; automatic-payment
            // mode leaves it false.
            CurrentPaymentInfo.IsRecurringPayment = CurrentPaymentInfo.IsMakePayment && IsOptedForRecurringPayment;
            if (isRecurring)
            {
                CurrentPaymentInfo.Frequency = PaymentFrequency;
            }
            // Only a recurring payment takes the draft date as its draft day; otherwise the card's
            // draft day is left as it was.
            CurrentPaymentInfo.DraftDay = isRecurring ? CurrentPaymentInfo.DraftDate : CurrentPaymentInfo.DraftDay;
            // Passes the card, the formatted amount, the payment date for a one-time payment or
            // the draft date for automatic-payment mode, and the frequency or an empty string when
            // not recurring.
            await Navigator.NavigateTo(PageName.PaymentConfirmationView, CurrentPaymentInfo, amount,
                CurrentPaymentInfo.IsMakePayment ? CurrentPaymentInfo.ScheduledPaymentDate : CurrentPaymentInfo.DraftDate,
                isRecurring ? PaymentFrequency : string.Empty);
        }

        private async Task RunContinue(bool isMECChecked, bool isLapseChecked)
        {
            // Navigator.IsBusy is shared with navigation, so taps made while a check or a bank
            // verification is running are ignored.
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = IsLoading = true;
            try
            {
                await ValidateAndContinue(isMECChecked, isLapseChecked);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Runs after an exception or any early return inside ValidateAndContinue, so the
                // page is never left busy.
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion Payment Methods

        #region Commands
        private ICommand bankErrorContinueCommand;
        public ICommand BankErrorContinueCommand => bankErrorContinueCommand ??= new Command<object>(async (parameter) => await ExecuteBankErrorContinueCommand(parameter));

        private ICommand cancelCommand;
        /// <summary>
        /// Unlike the other commands this one takes no parameter.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ??= new Command(async () => await NavigateBackWhenIdle());

        private ICommand closeBankErrorPopupCommand;
        public ICommand CloseBankErrorPopupCommand => closeBankErrorPopupCommand ??= new Command<object>(async (parameter) => await ExecuteCloseBankErrorPopupCommand(parameter));

        private ICommand continueCommand;
        public ICommand ContinueCommand => continueCommand ??= new Command<object>(async (parameter) => await ExecuteContinueCommand(parameter));

        private ICommand editBankCommand;
        public ICommand EditBankCommand => editBankCommand ??= new Command<object>(async (parameter) => await ExecuteEditBankCommand(parameter));

        private ICommand lapseWarningCloseCommand;
        public ICommand LapseWarningCloseCommand => lapseWarningCloseCommand ??= new Command<object>(async (parameter) => await ExecuteLapseWarningCloseCommand(parameter));

        private ICommand lapseWarningContinueCommand;
        public ICommand LapseWarningContinueCommand => lapseWarningContinueCommand ??= new Command<object>(async (parameter) => await ExecuteLapseWarningContinueCommand(parameter));

        private ICommand mECContinueCommand;
        public ICommand MECContinueCommand => mECContinueCommand ??= new Command<object>(async (parameter) => await ExecuteMECContinueCommand(parameter));

        private ICommand mECGoBackCommand;
        public ICommand MECGoBackCommand => mECGoBackCommand ??= new Command<object>(async (parameter) => await ExecuteMECGoBackCommand(parameter));

        /// <summary>
        /// Keeps the bank account on file instead of the one that could not be verified.
        /// </summary>
        private Task ExecuteBankErrorContinueCommand(object parameter)
        {
            IsBankErrorPopupVisible = false;
            // Puts back the account on file and rebuilds its text; SetupBankDetails also hides the
            // edit form and shows the add layout when that account has no number.
            CurrentPaymentInfo.AccountDetails = originalAccountDetails;
            SetupBankDetails();
            return Task.CompletedTask;
        }

        private Task ExecuteCloseBankErrorPopupCommand(object parameter)
        {
            // Only hides the error; the entered bank fields stay as they are so they can be
            // corrected.
            IsBankVerificationErrorVisible = false;
            return Task.CompletedTask;
        }

        private Task ExecuteContinueCommand(object parameter)
        {
            // The first attempt has neither warning accepted, so both checks run.
            return RunContinue(false, false);
        }

        /// <summary>
        /// Opens the form for a new bank account (routing number, account number, type).
        /// </summary>
        private Task ExecuteEditBankCommand(object parameter)
        {
            IsBankErrorPopupVisible = false;
            // Only the first tap clears the form; later taps keep what has been typed.
            if (!IsEditBankLayoutVisible)
            {
                // A fresh object, so the bindings read the empty fields.
                CurrentPaymentInfo.AccountDetails = new BankAccountDetails { BankId = originalAccountDetails?.BankId };
                OnPropertyChanged(nameof(CurrentPaymentInfo));
            }
            IsAddBankLayoutVisible = false;
            IsEditBankLayoutVisible = true;
            return Task.CompletedTask;
        }

        private Task ExecuteLapseWarningCloseCommand(object parameter)
        {
            // Only closes the popup; the date is unchanged until the user picks another one and
            // continues again.
            IsLapseWarningVisible = false;
            return Task.CompletedTask;
        }

        private Task ExecuteLapseWarningContinueCommand(object parameter)
        {
            IsLapseWarningVisible = false;
            // The lapse warning shows only after the MEC step has passed, so both checks are
            // skipped on this run.
            return RunContinue(true, true);
        }

        private Task ExecuteMECContinueCommand(object parameter)
        {
            IsMECWarningPopupVisible = false;
            // The MEC warning is accepted, but the lapse check still runs and may show its own
            // popup.
            return RunContinue(true, false);
        }

        private Task ExecuteMECGoBackCommand(object parameter)
        {
            // Only closes the popup so the amount can be changed; nothing is sent.
            IsMECWarningPopupVisible = false;
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
