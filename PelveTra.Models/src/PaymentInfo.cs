/*
 * Holds the state behind one policy payment entry: identifiers, amounts and dates as strings, and
 * many flags that decide which payment actions and messages are shown. Most properties use a
 * private backing field and call OnPropertyChanged with their own name as a literal string, so
 * bound MAUI views refresh when they are set; renaming a property means updating that string too.
 * The plain auto-properties raise nothing. PaymentTypeGeneric, PaymentDate, ScheduledPaymentType
 * and EditPaymentText keep no state and are recomputed on every read from PaymentType,
 * PaymentDueDate and IsAutoPayment.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using System;

namespace PelveTra.Models;

public class PaymentInfo : BaseModel
{
    /// <summary>
    /// Backing fields for the notifying properties below; each is touched only inside its own
    /// property, so every change passes through OnPropertyChanged.
    /// </summary>
    private string paymentDueDate, scheduledPaymentDate, paymentDueText, paymentDueDateText, overDueText;
    private Color overDueColor;
    private string frequency;
    private string draftDay;
    private string draftDate;
    private string loanCode;
    private bool isOtherAmount;
    private string newPaymentAmount;
    private bool isMakePayment, isAutoPayment, isNewAutoPayment, isRecurringPayment;
    private bool isLSWAnnuityLoan;
    private bool isDueAmount;
    private bool isInterestAmount;
    private bool isRequiredPremium;
    private bool isInitialPremium;
    private bool isPaymentAllowed;
    private bool isMakeAdditionalPaymentVisible;
    private bool setupAutoPaymentAllowed;
    private bool cancelAutoPaymentAllowed;
    private bool isMakeOTPAllowed;
    private bool isEditRGPAllowedGray;
    private bool isEditRGPAllowedGreen;
    private bool isMakeRecurringPaymentVisible;
    private bool isSuspendedPolicy;
    private bool isVariableProductWithPhonePriv;
    private bool isVariableProductWithoutPhonePriv;
    private bool isBOPProduct;
    private bool isAdvancePaymentTextVisible;
    private bool isProcessing;
    private bool isEditPaymentTextVisible;
    /// <summary>
    /// FormattedString is the MAUI type for text built from separately styled spans, so these
    /// messages can mix formatting.
    /// </summary>
    private FormattedString vPWithPhoneMessage, vPWithoutPhoneMessage;
    private string makePaymentText;
    private string editAutoPaymentText;
    private string bankAccount;
    private BankAccountDetails accountDetails;
    private BankMaster bankMasterDetails;
    private bool hasReturnedPayment;
    private string returnedPaymentType;

    /// <summary>
    /// PolicyNumber through PaymentTypeSecondaryTitleColor are plain auto-properties, so views
    /// bound to them are not told when they change after binding.
    /// </summary>
    public string PolicyNumber { get; set; }
    public string PolicyType { get; set; }
    public string SystemCode { get; set; }
    public string LineOfBusinessCode { get; set; }
    public string PaymentType { get; set; }
    /// <summary>
    /// Returns "Loan" when PaymentType upper-cased equals "LOAN DUE" and "Premium" otherwise; e.g.
    /// "Loan Due" gives "Loan" and "Premium Due" gives "Premium".
    /// </summary>
    public string PaymentTypeGeneric
    {
        get
        {
            // Reading this needs PaymentType to be set, because calling ToUpper on a null string
            // throws NullReferenceException.
            return PaymentType.ToUpper() == "LOAN DUE" ? "Loan" : "Premium";
        }

        // Assigned values are discarded, so the result always comes from PaymentType.
        set { }
    }
    /// <summary>
    /// Amounts are kept as strings; this class never parses or formats them.
    /// </summary>
    public string PaymentDueAmount { get; set; }
    public string RequiredPremium { get; set; }
    public string LoanInterestAmount { get; set; }

    /// <summary>
    /// Setting this raises a notification only for PaymentDueDate, not for PaymentDate, which is
    /// computed from it.
    /// </summary>
    public string PaymentDueDate
    {
        get { return paymentDueDate; }

        set
        {
            paymentDueDate = value;
            OnPropertyChanged("PaymentDueDate");
        }
    }

    /// <summary>
    /// Parses PaymentDueDate on each read with DateTime.TryParse under the current culture. Null,
    /// empty or unparsable text yields DateTime.MinValue instead of throwing, and that value sorts
    /// before any real date.
    /// </summary>
    public DateTime PaymentDate
    {
        get
        {
            if (!DateTime.TryParse(PaymentDueDate, out DateTime date))
            {
                return DateTime.MinValue;
            }

            return date;
        }
    }

    public string ScheduledPaymentDate
    {
        get { return scheduledPaymentDate; }

        set
        {
            scheduledPaymentDate = value;
            OnPropertyChanged("ScheduledPaymentDate");
        }
    }

    public string TaxYear { get; set; }
    public string PaymentTypePrimaryTitle { get; set; }
    public string PaymentTypeSecondaryTitle { get; set; }
    public string PaymentTypeSecondaryTitleImage { get; set; }
    /// <summary>
    /// Unlike OverDueColor, this Color is a plain auto-property and does not notify on change.
    /// </summary>
    public Color PaymentTypeSecondaryTitleColor { get; set; }

    public string PaymentDueText
    {
        get { return paymentDueText; }

        set
        {
            paymentDueText = value;
            OnPropertyChanged("PaymentDueText");
        }
    }

    public string PaymentDueDateText
    {
        get { return paymentDueDateText; }

        set
        {
            paymentDueDateText = value;
            OnPropertyChanged("PaymentDueDateText");
        }
    }

    public string OverDueText
    {
        get { return overDueText; }

        set
        {
            overDueText = value;
            OnPropertyChanged("OverDueText");
        }
    }

    /// <summary>
    /// Null until set, because the backing field has no initial value.
    /// </summary>
    public Color OverDueColor
    {
        get { return overDueColor; }

        set
        {
            overDueColor = value;
            OnPropertyChanged("OverDueColor");
        }
    }

    public string Frequency
    {
        get { return frequency; }

        set
        {
            frequency = value;
            OnPropertyChanged("Frequency");
        }
    }

    public string DraftDay
    {
        get { return draftDay; }

        set
        {
            draftDay = value;
            OnPropertyChanged("DraftDay");
        }
    }

    public string DraftDate
    {
        get { return draftDate; }

        set
        {
            draftDate = value;
            OnPropertyChanged("DraftDate");
        }
    }

    public string LoanCode
    {
        get { return loanCode; }

        set
        {
            loanCode = value;
            OnPropertyChanged("LoanCode");
        }
    }

    /// <summary>
    /// IsOtherAmount and NewPaymentAmount are stored independently. Turning IsOtherAmount off does
    /// not clear NewPaymentAmount, and the amount text is not checked as a number.
    /// </summary>
    public bool IsOtherAmount
    {
        get { return isOtherAmount; }

        set
        {
            isOtherAmount = value;
            OnPropertyChanged("IsOtherAmount");
        }
    }

    public string NewPaymentAmount
    {
        get { return newPaymentAmount; }

        set
        {
            newPaymentAmount = value;
            OnPropertyChanged("NewPaymentAmount");
        }
    }

    public bool IsMakePayment
    {
        get { return isMakePayment; }

        set
        {
            isMakePayment = value;
            OnPropertyChanged("IsMakePayment");
        }
    }

    /// <summary>
    /// Setting this raises only "IsAutoPayment"; ScheduledPaymentType and EditPaymentText are
    /// computed from it but get no notification of their own.
    /// </summary>
    public bool IsAutoPayment
    {
        get { return isAutoPayment; }

        set
        {
            isAutoPayment = value;
            OnPropertyChanged("IsAutoPayment");
        }
    }

    public bool IsNewAutoPayment
    {
        get { return isNewAutoPayment; }

        set
        {
            isNewAutoPayment = value;
            OnPropertyChanged("IsNewAutoPayment");
        }
    }

    public bool IsRecurringPayment
    {
        get { return isRecurringPayment; }

        set
        {
            isRecurringPayment = value;
            OnPropertyChanged("IsRecurringPayment");
        }
    }

    /// <summary>
    /// IsPremiumPayment and IsLoanPayment are plain flags that raise no notification and are not
    /// tied to PaymentType or PaymentTypeGeneric.
    /// </summary>
    public bool IsPremiumPayment { get; set; }
    public bool IsLoanPayment { get; set; }

    public bool IsLSWAnnuityLoan
    {
        get { return isLSWAnnuityLoan; }

        set
        {
            isLSWAnnuityLoan = value;
            OnPropertyChanged("IsLSWAnnuityLoan");
        }
    }

    /// <summary>
    /// IsDueAmount, IsInterestAmount and IsRequiredPremium each notify separately and are not
    /// mutually exclusive, so if only one may be true the caller must clear the others.
    /// </summary>
    public bool IsDueAmount
    {
        get { return isDueAmount; }

        set
        {
            isDueAmount = value;
            OnPropertyChanged("IsDueAmount");
        }
    }

    /// <summary>
    /// A plain flag kept apart from the notifying IsInterestAmount; the class does not keep the two
    /// in step.
    /// </summary>
    public bool HasLoanInterestPayment { get; set; }

    public bool IsInterestAmount
    {
        get { return isInterestAmount; }

        set
        {
            isInterestAmount = value;
            OnPropertyChanged("IsInterestAmount");
        }
    }

    public bool IsRequiredPremium
    {
        get { return isRequiredPremium; }

        set
        {
            isRequiredPremium = value;
            OnPropertyChanged("IsRequiredPremium");
        }
    }

    public bool IsInitialPremium
    {
        get { return isInitialPremium; }

        set
        {
            isInitialPremium = value;
            OnPropertyChanged("IsInitialPremium");
        }
    }

    public bool IsPaymentAllowed
    {
        get { return isPaymentAllowed; }

        set
        {
            isPaymentAllowed = value;
            OnPropertyChanged("IsPaymentAllowed");
        }
    }

    public bool IsMakeAdditionalPaymentVisible
    {
        get { return isMakeAdditionalPaymentVisible; }

        set
        {
            isMakeAdditionalPaymentVisible = value;
            OnPropertyChanged("IsMakeAdditionalPaymentVisible");
        }
    }

    public bool SetupAutoPaymentAllowed
    {
        get { return setupAutoPaymentAllowed; }

        set
        {
            setupAutoPaymentAllowed = value;
            OnPropertyChanged("SetupAutoPaymentAllowed");
        }
    }

    public bool CancelAutoPaymentAllowed
    {
        get { return cancelAutoPaymentAllowed; }

        set
        {
            cancelAutoPaymentAllowed = value;
            OnPropertyChanged("CancelAutoPaymentAllowed");
        }
    }

    public bool IsMakeOTPAllowed
    {
        get { return isMakeOTPAllowed; }

        set
        {
            isMakeOTPAllowed = value;
            OnPropertyChanged("IsMakeOTPAllowed");
        }
    }

    /// <summary>
    /// The Gray and Green variants are independent booleans; nothing stops both being true or both
    /// false, so the caller decides which one applies.
    /// </summary>
    public bool IsEditRGPAllowedGray
    {
        get { return isEditRGPAllowedGray; }

        set
        {
            isEditRGPAllowedGray = value;
            OnPropertyChanged("IsEditRGPAllowedGray");
        }
    }

    public bool IsEditRGPAllowedGreen
    {
        get { return isEditRGPAllowedGreen; }

        set
        {
            isEditRGPAllowedGreen = value;
            OnPropertyChanged("IsEditRGPAllowedGreen");
        }
    }

    public bool IsMakeRecurringPaymentVisible
    {
        get { return isMakeRecurringPaymentVisible; }

        set
        {
            isMakeRecurringPaymentVisible = value;
            OnPropertyChanged("IsMakeRecurringPaymentVisible");
        }
    }

    /// <summary>
    /// Like Is403bLabelVisible, IsGroupRemittanceTextVisible and IsSkipped further down, this is a
    /// plain auto-property without notification.
    /// </summary>
    public bool IsWarningMessageVisible { get; set; }

    public bool IsSuspendedPolicy
    {
        get { return isSuspendedPolicy; }

        set
        {
            isSuspendedPolicy = value;
            OnPropertyChanged("IsSuspendedPolicy");
        }
    }

    /// <summary>
    /// The with- and without-phone-privilege flags are set separately, and nothing makes them
    /// exclusive.
    /// </summary>
    public bool IsVariableProductWithPhonePriv
    {
        get { return isVariableProductWithPhonePriv; }

        set
        {
            isVariableProductWithPhonePriv = value;
            OnPropertyChanged("IsVariableProductWithPhonePriv");
        }
    }

    public bool IsVariableProductWithoutPhonePriv
    {
        get { return isVariableProductWithoutPhonePriv; }

        set
        {
            isVariableProductWithoutPhonePriv = value;
            OnPropertyChanged("IsVariableProductWithoutPhonePriv");
        }
    }

    public bool IsBOPProduct
    {
        get { return isBOPProduct; }
        set
        {
            isBOPProduct = value;
            OnPropertyChanged("IsBOPProduct");
        }
    }
    
    public bool Is403bLabelVisible { get; set; }
    public bool IsGroupRemittanceTextVisible { get; set; }

    public bool IsAdvancePaymentTextVisible
    {
        get { return isAdvancePaymentTextVisible; }

        set
        {
            isAdvancePaymentTextVisible = value;
            OnPropertyChanged("IsAdvancePaymentTextVisible");
        }
    }

    /// <summary>
    /// A stored flag with change notification; the class never sets it itself.
    /// </summary>
    public bool IsProcessing
    {
        get { return isProcessing; }

        set
        {
            isProcessing = value;
            OnPropertyChanged("IsProcessing");
        }
    }
    
    public bool IsSkipped { get; set; }

    /// <summary>
    /// Computed on each read: IsAutoPayment false gives "One-Time Payment", true gives
    /// "Auto-payment".
    /// </summary>
    public string ScheduledPaymentType
    {
        get
        {
            if (IsAutoPayment == false)
            {
                return "One-Time Payment";
            }
            else
            {
                return "Auto-payment";
            }
        }
    }
    /// <summary>
    /// Uses the same IsAutoPayment split: "Delete Scheduled Payment" when false and "Update
    /// Auto-payment" when true. Whether it is shown is controlled separately by
    /// IsEditPaymentTextVisible.
    /// </summary>
    public string EditPaymentText
    {
        get
        {
            if (IsAutoPayment == false)
            {
                return "Delete Scheduled Payment";
            }
            else
            {
                return "Update Auto-payment";
            }
        }
    }

    public bool IsEditPaymentTextVisible
    {
        get { return isEditPaymentTextVisible; }

        set
        {
            isEditPaymentTextVisible = value;
            OnPropertyChanged("IsEditPaymentTextVisible");
        }
    }

    public FormattedString VPWithPhoneMessage
    {
        get { return vPWithPhoneMessage; }

        set
        {
            vPWithPhoneMessage = value;
            OnPropertyChanged("VPWithPhoneMessage");
        }
    }

    public FormattedString VPWithoutPhoneMessage
    {
        get { return vPWithoutPhoneMessage; }

        set
        {
            vPWithoutPhoneMessage = value;
            OnPropertyChanged("VPWithoutPhoneMessage");
        }
    }

    /// <summary>
    /// Unlike EditPaymentText, MakePaymentText and EditAutoPaymentText are stored values set by the
    /// caller, not derived from IsAutoPayment.
    /// </summary>
    public string MakePaymentText
    {
        get { return makePaymentText; }

        set
        {
            makePaymentText = value;
            OnPropertyChanged("MakePaymentText");
        }
    }

    public string EditAutoPaymentText
    {
        get { return editAutoPaymentText; }

        set 
        { 
            editAutoPaymentText = value; 
            OnPropertyChanged("EditAutoPaymentText"); 
        }
    }

    /// <summary>
    /// BankAccount text, AccountDetails and BankMasterDetails are stored separately; setting one
    /// neither updates nor clears the others.
    /// </summary>
    public string BankAccount
    {
        get { return bankAccount; }

        set 
        { 
            bankAccount = value; 
            OnPropertyChanged("BankAccount"); 
        }
    }

    public BankAccountDetails AccountDetails
    {
        get { return accountDetails; }

        set 
        { 
            accountDetails = value; 
            OnPropertyChanged("AccountDetails"); 
        }
    }

    public BankMaster BankMasterDetails
    {
        get { return bankMasterDetails; }

        set 
        { 
            bankMasterDetails = value; 
            OnPropertyChanged("BankMasterDetails"); 
        }
    }

    /// <summary>
    /// HasReturnedPayment and ReturnedPaymentType are not linked; ReturnedPaymentType keeps its
    /// last value even after HasReturnedPayment is set to false.
    /// </summary>
    public bool HasReturnedPayment
    {
        get { return hasReturnedPayment; }

        set 
        { 
            hasReturnedPayment = value; 
            OnPropertyChanged("HasReturnedPayment"); 
        }
    }

    public string ReturnedPaymentType
    {
        get { return returnedPaymentType; }

        set 
        { 
            returnedPaymentType = value; 
            OnPropertyChanged("ReturnedPaymentType"); 
        }
    }
}
