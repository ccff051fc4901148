namespace PelveTra.Models;

/// <summary>
/// Operation of a web service call (<see cref="ServiceUrlInfo.Operation"/>).
/// </summary>
public enum ServiceType
{
    #region Configuration and device

    MasterConfiguration,
    MobileConfiguration,
    RegisterDevice,

    #endregion

    #region Credentials and registration

    PublicChangePassword,
    PublicResetPassword,
    Register,
    ValidateEmail,
    ValidateRegistrationData,
    ValidateUsername,

    #endregion

    #region Sign-in and one-time passcode flows (chosen by the callers of IAuthenticationManager / ICredentialsManager)

    Login,
    ForgotUsername,
    ForgotPassword,
    Registration,

    #endregion

    #region Customer

    CustomerDetails,
    GetPolicyRoleDetails,
    UpdateConsentAndTerms,
    GetNotifications,
    UpdateNotificationsSettings,
    UpdateCustomerAddress,
    UpdateContactInformation,
    GetContactInformation,
    GetContactConfirmationStatus,
    ContactUpdateConfirmation,
    GetRSSFeeds,
    TPADetails,
    SendEmailNotification,
    GetPaperlessPreference,
    UpdatePaperlessPreference,
    CustomerTransactionsHistory,
    DeleteUserAccount,

    #endregion

    #region Inbox

    InboxRetrieval,
    InboxUpdates,

    #endregion

    #region Funds

    FetchInterestCreditedInformation,
    GetFundAllocations,
    PostFundAllocations,

    #endregion

    #region Policy

    GET_POLICY_DETAILS,
    GET_NB_POLICY_STATUS,
    GET_POLICY_PROPOSED_PROJECTIONS,
    SUBMIT_FUND_REQUEST,
    SUBMIT_CHANGE_BENEFICIARY_REQUEST,
    GET_CORRESPONDENCE_DOCS,
    GET_DOCUMENT_STREAM_ID,

    #endregion

    #region Payments

    RETRIEVEPAYMENTINFO,
    TRANSACTION_HISTORY,
    RETURNED_PAYMENT_REASON,
    BANKNAME,
    VERIFYBANKDETAILS,
    GETSKIPPAYMENTSSTATUS,
    GETNEXTDRAFTDATE,
    SAVE_PAYMENT,
    SAVE_AUTO_PAYMENTS,
    DELETE_PAYMENTS,

    #endregion

    #region User activity

    GetUAEventsMasterData,
    AddUAEventsLog,
    AddTransactionsLog,

    #endregion
}

/// <summary>
/// HTTP verb of a web service call. The code names the verbs in two casings (and POST also as
/// HttpPost); the aliases are the same values.
/// </summary>
public enum WebServiceRequestType
{
    GET,
    POST,
    PUT,
    DELETE,

    /// <summary>
    /// Web API call with a body, sent as POST.
    /// </summary>
    WebApi,

    Get = GET,
    Post = POST,
    HttpPost = POST,
}

/// <summary>
/// Flag of the customer's login record that is updated or read. The home page names two of the
/// flags otherwise; those names are the same values.
/// </summary>
public enum CustomerLoginRepositoryUpdateType
{
    UpdateLoginCount,
    RegisterDevice,
    SetupWelcome,
    DismissAutoPaymentFeature,
    FeedbackActionTaken,

    AutoPaymentFeatureCard = DismissAutoPaymentFeature,
    FeedbackCardActionTaken = FeedbackActionTaken,
}

/// <summary>
/// Where a policy stands with its next premium.
/// </summary>
public enum PremiumDue
{
    NotDue,
    Upcoming,
    Overdue,
    Maturity,
}

/// <summary>
/// Change applied to inbox messages; the member name is sent as the action.
/// </summary>
public enum InboxUpdateMode
{
    Read,
    Delete,
}

/// <summary>
/// Kind of value a slider shows.
/// </summary>
public enum SliderValueType
{
    Percentage,
    Amount,
}

/// <summary>
/// Autofill hint of an entry.
/// </summary>
public enum AutofillContentType
{
    None,
    Username,
    Password,
}

/// <summary>
/// Pages of the app. The ...View names are the pages the navigation service knows; the other names
/// are the older names some callers use, each the same value as the page it stands for.
/// </summary>
public enum PageName
{
    #region Pages

    /// <summary>
    /// No page yet (the launch screen has no name); the default, so that NavigateTo's "already
    /// there" check never matches a real page before one has appeared.
    /// </summary>
    None,

    AppUpgradeView,
    AutoPaymentView,
    ChangeAllocationsView,
    ChangeBeneficiariesView,
    ChooseAccountView,
    PaymentConfirmationView,
    ContactCollectionView,
    ContactUsView,
    FirstTimeLandingView,
    ForgotPasswordView,
    ForgotUsernameView,
    HomeView,
    InboxView,
    InboxNotificationView,
    LoginView,
    LoginSettingsView,
    NewBusinessPolicyListView,
    NewBusinessPolicyStatusView,
    PaymentsView,
    PaymentSuccessView,
    PolicyDetailsView,
    PreferencesView,
    ProcessPaymentView,
    ProductContentView,
    RegisterUserView,
    RegistrationView,
    RegistrationContactsView,
    RegistrationStep2View,
    RequestFundsView,
    ResetPasswordView,
    SendEmailView,
    ShowPdfView,
    UpdateContactsView,
    WebFormsView,
    WelcomeSetupView,

    /// <summary>
    /// Claim details; no such page in this app.
    /// </summary>
    CLAIM_DETAIL,

    #endregion

    #region Older names

    Home = HomeView,
    Landing = HomeView,
    LandingPage = HomeView,
    Login = LoginView,
    ForgotLogin = ForgotPasswordView,
    AddProcessStatus = WelcomeSetupView,
    Language = FirstTimeLandingView,
    CreateAccount = RegistrationView,
    RegistrationPage = RegistrationView,
    MakePayment = ProcessPaymentView,
    AutoPaymentSelection = AutoPaymentView,
    PaymentOptionsContentPage = PaymentsView,
    PaymentSuccess = PaymentSuccessView,
    SubmitFeedback = SendEmailView,
    NewBusinessPolicyList = NewBusinessPolicyListView,
    NewBusinessPolicyStatus = NewBusinessPolicyStatusView,
    Preferences = PreferencesView,
    VoicePinModificationContentPage = PreferencesView,
    EditPreferences = UpdateContactsView,
    Contacts = ContactUsView,
    WebForms = WebFormsView,
    PDFViewer = ShowPdfView,
    InboxPage = InboxView,
    PolicyInfoContentPage = PolicyDetailsView,
    PayloadChangePassword = LoginSettingsView,
    ChangePassword = LoginSettingsView,
    BiometricsSetting = LoginSettingsView,

    #endregion
}
