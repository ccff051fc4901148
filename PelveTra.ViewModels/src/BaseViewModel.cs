/*
 * Holds the state and behaviour the pages share, most of it bindable: each setter stores its field
 * and raises PropertyChanged, and BaseView reacts to flags such as DisplayError and the popup
 * visibilities. Services come from DependencyProvider on first use and are then cached per view
 * model. Much of the state lives on BusinessFacade.Instance and is shared by every page: the
 * account list, the current customer, the per-policy load tasks and a pending deep link. After
 * sign-in, ContinueLoginRouting picks the next page, LoadUserAccount and GetUserPolicyInformation
 * load the customer and start the policy tasks, and NavigateToUserAccountLanding trims the page
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Base of every screen's view model: the lazily resolved services, the page chrome (header,
    /// footer, app menu, alert / text / error / warning popups, loader), the agent and TPA cards,
    /// biometrics, the country restriction, logout, the upgrade check and the shared helpers.
    /// Pages build their view model with Activator.CreateInstance, so every view model keeps a
    /// public parameterless constructor and resolves services on first use.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged, IViewModel
    {
        #region Constants
        /// <summary>
        /// Customer service number shown in the contact messages and dialled by the phone span.
        /// </summary>
        protected const string SERVICE_PHONE_NUMBER = "800-555-0100";
        /// <summary>
        /// Opened in the browser by PrivacyPolicyCommand.
        /// </summary>
        protected const string PRIVACY_POLICY_URL = "https://www.insurer.example/customer/mobile/Legal-and-Privacy-Information";
        /// <summary>
        /// Compared with a failed response's ErrorMessage. An exact match sends the page down the
        /// session-timeout path (DisplayAuthenticationError) instead of the error alert.
        /// </summary>
        protected const string SESSION_TIMEOUT = "Session Timeout";
        /// <summary>
        /// Fallback of GetRegistrationErrorMessage when the service gives no text.
        /// </summary>
        protected const string GENERIC_ERROR_MESSAGE = "We are sorry! Due to technical difficulties, we are unable to process your request at this time.";
        #endregion Constants

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly; CallerMemberName only fills the name when a caller
        /// inside a property leaves it out. With no subscriber nothing is raised.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged

        #region Services
        /// <summary>
        /// Backing caches of the service properties below; each is null until its first access.
        /// </summary>
        private INavigationService navigator;
        private IAppLogService logger;
        private IConfigurationManager configurationHandler;
        private IUserActivityDataManager uaEventsLogHandler;
        private IPaymentManager paymentHandler;
        private ICustomerManager customerManagerHandler;
        private IPolicyManager policyManagerHandler;
        private IAuthenticationManager authenticationHandler;
        private ICredentialsManager credentialsHandler;
        private IRegistrationManager registrationHandler;
        private IInboxManager inboxHandler;
        private IFundAllocationsManager fundAllocationsHandler;

        /// <summary>
        /// Each getter asks DependencyProvider once and keeps the result in its field, and later
        /// accesses in this view model reuse that instance. A null result would be asked for again
        /// on the next access.
        /// </summary>
        public INavigationService Navigator => navigator ??= DependencyProvider.Instance.GetInstance<INavigationService>();
        public IAppLogService Logger => logger ??= DependencyProvider.Instance.GetInstance<IAppLogService>();
        public IConfigurationManager ConfigurationHandler => configurationHandler ??= DependencyProvider.Instance.GetInstance<IConfigurationManager>();
        public IUserActivityDataManager UAEventsLogHandler => uaEventsLogHandler ??= DependencyProvider.Instance.GetInstance<IUserActivityDataManager>();
        public IPaymentManager PaymentHandler => paymentHandler ??= DependencyProvider.Instance.GetInstance<IPaymentManager>();
        public ICustomerManager CustomerManagerHandler => customerManagerHandler ??= DependencyProvider.Instance.GetInstance<ICustomerManager>();
        public IPolicyManager PolicyManagerHandler => policyManagerHandler ??= DependencyProvider.Instance.GetInstance<IPolicyManager>();
        public IAuthenticationManager AuthenticationHandler => authenticationHandler ??= DependencyProvider.Instance.GetInstance<IAuthenticationManager>();
        public ICredentialsManager CredentialsHandler => credentialsHandler ??= DependencyProvider.Instance.GetInstance<ICredentialsManager>();
        public IRegistrationManager RegistrationHandler => registrationHandler ??= DependencyProvider.Instance.GetInstance<IRegistrationManager>();
        public IInboxManager InboxHandler => inboxHandler ??= DependencyProvider.Instance.GetInstance<IInboxManager>();
        public IFundAllocationsManager FundAllocationsHandler => fundAllocationsHandler ??= DependencyProvider.Instance.GetInstance<IFundAllocationsManager>();
        #endregion Services

        #region Private Members
        private bool isLoading;
        private bool animate;
        private string pageHeader;
        private string pageHeaderLeftButton;
        private string pageHeaderRightButton;
        /// <summary>
        /// Both header buttons start visible; pages that want none hide them in Init, as the
        /// upgrade page does.
        /// </summary>
        private bool isPageHeaderLeftButtonVisible = true;
        private bool isPageHeaderRightButtonVisible = true;
        /// <summary>
        /// Starts at the end, the logo position, until BaseView adjusts it for the left button's
        /// image.
        /// </summary>
        private LayoutOptions pageHeaderLeftButtonHorizontalOptions = LayoutOptions.End;
        /// <summary>
        /// All three footer tabs start gray, and the accessibility texts number them 1 to 3 in
        /// Home, Payments, Inbox order.
        /// </summary>
        private string homeImage = "home_gray.png";
        private Color homeColor = Color.FromArgb("#CBCFD4");
        private string accessbilityHome = "Home link 1 of 3";
        private string paymentsImage = "dollar_gray.png";
        private Color paymentsColor = Color.FromArgb("#CBCFD4");
        private string accessbilityPayments = "Payments link 2 of 3";
        private string inboxImage = "inbox_gray.png";
        private Color inboxColor = Color.FromArgb("#CBCFD4");
        private string accessbilityInbox = "Inbox link 3 of 3";
        private UserAccount currentUserAccount;
        private bool hasMultipleAccounts;
        private List<SettingsMenu> settingsMenuList;
        private List<SettingsMenu> settingsSubMenuList;
        private string settingsSubMenuIcon;
        private string settingsSubMenuTitle;
        private bool isAlertPopupVisible;
        private string alertTitleImage;
        private string alertTitle;
        private string alertMessage;
        private string alertButtonText;
        private bool hasAlertButton;
        private bool hasAlertCloseButton = true;
        private bool isTextPopupVisible;
        private bool isErrorPopupVisible;
        private string errorTitle;
        private string errorMessage1;
        private FormattedString errorMessage2;
        private bool isWarningPopupVisible;
        private string warningTitle;
        private string warningMessage1;
        private string warningMessage2;
        private string warningButtonContinue;
        private string warningButtonCancel;
        private bool displayError;
        private string errorMessage;
        private bool displayAuthenticationError;
        private bool isBiometricsLoginEnabled;
        private string bioMetricsType;
        private string bioMetricsAuthenticationSource;
        private string bioMetricsSettingsText;
        private string bioMetricsSetupText;
        private bool isSetupDeviceBiometricsPopupVisible;
        private bool isLoginOutsideAllowedCountries;
        private FormattedString contactUsMessage;
        private string servicingAgentName;
        private string servicingAgentSubText;
        private string servicingAgentPhone;
        private string servicingAgentEmail;
        private bool isAgentNameVisible;
        private bool isServicingAgentSubTextVisible;
        private bool isRequestAgentTextVisible;
        private bool isAgentCardStackVisible;
        private bool isAgentEmailVisible;
        private bool isAgentPhoneVisible;
        private bool isAgentShareVisible;
        private bool isAgentInfoVisible;
        private bool hasTPADetails;
        private string tpaEmployeeName;
        private string tpaAgentName;
        private bool isTPAAgentCardStackVisible;
        private bool isTPAAgentEmailVisible;
        private bool isTPAAgentPhoneVisible;
        private bool isTPAAgentWebsiteVisible;
        private TPAServiceResponseArray currentTPAAgent;
        private ObservableCollection<NewBusinessPolicy> newBusinessPolicyList;
        private bool hasNewBusinessPolicies;
        private ObservableCollection<Notifications> preferencesList;
        /// <summary>
        /// Both bounds are taken when the view model is built: from that day to the same day a year
        /// later.
        /// </summary>
        private DateTime calendarMinimumDate = DateTime.Today;
        private DateTime calendarMaximumDate = DateTime.Today.AddYears(1);
        private string emptyDataImage;
        private string emptyDataText;
        private string emptyDataSubText;
        private string emptyDataSubText1;
        private string accessibilityNext;
        private bool isEmailAvailableForRegistration;
        private bool isValidEmail;
        private bool isValidMobile;
        #endregion Private Members

        #region Properties

        #region State
        /// <summary>
        /// Shows the loader overlay that BaseView adds to every page.
        /// </summary>
        public bool IsLoading { get => isLoading; set { isLoading = value; OnPropertyChanged(nameof(IsLoading)); } }
        /// <summary>
        /// Runs the skeleton animation of cards that are still loading.
        /// </summary>
        public bool Animate { get => animate; set { animate = value; OnPropertyChanged(nameof(Animate)); } }
        #endregion State

        #region Header
        public string PageHeader { get => pageHeader; set { pageHeader = value; OnPropertyChanged(nameof(PageHeader)); } }
        public string PageHeaderLeftButton { get => pageHeaderLeftButton; set { pageHeaderLeftButton = value; OnPropertyChanged(nameof(PageHeaderLeftButton)); } }
        public string PageHeaderRightButton { get => pageHeaderRightButton; set { pageHeaderRightButton = value; OnPropertyChanged(nameof(PageHeaderRightButton)); } }
        public bool IsPageHeaderLeftButtonVisible { get => isPageHeaderLeftButtonVisible; set { isPageHeaderLeftButtonVisible = value; OnPropertyChanged(nameof(IsPageHeaderLeftButtonVisible)); } }
        public bool IsPageHeaderRightButtonVisible { get => isPageHeaderRightButtonVisible; set { isPageHeaderRightButtonVisible = value; OnPropertyChanged(nameof(IsPageHeaderRightButtonVisible)); } }
        /// <summary>
        /// Set by BaseView whenever PageHeaderLeftButton changes: centred for the back arrow, at
        /// the end for the logo.
        /// </summary>
        public LayoutOptions PageHeaderLeftButtonHorizontalOptions { get => pageHeaderLeftButtonHorizontalOptions; set { pageHeaderLeftButtonHorizontalOptions = value; OnPropertyChanged(nameof(PageHeaderLeftButtonHorizontalOptions)); } }
        #endregion Header

        #region Footer
        public string HomeImage { get => homeImage; set { homeImage = value; OnPropertyChanged(nameof(HomeImage)); } }
        public Color HomeColor { get => homeColor; set { homeColor = value; OnPropertyChanged(nameof(HomeColor)); } }
        public string AccessbilityHome { get => accessbilityHome; set { accessbilityHome = value; OnPropertyChanged(nameof(AccessbilityHome)); } }
        public string PaymentsImage { get => paymentsImage; set { paymentsImage = value; OnPropertyChanged(nameof(PaymentsImage)); } }
        public Color PaymentsColor { get => paymentsColor; set { paymentsColor = value; OnPropertyChanged(nameof(PaymentsColor)); } }
        public string AccessbilityPayments { get => accessbilityPayments; set { accessbilityPayments = value; OnPropertyChanged(nameof(AccessbilityPayments)); } }
        public string InboxImage { get => inboxImage; set { inboxImage = value; OnPropertyChanged(nameof(InboxImage)); } }
        public Color InboxColor { get => inboxColor; set { inboxColor = value; OnPropertyChanged(nameof(InboxColor)); } }
        public string AccessbilityInbox { get => accessbilityInbox; set { accessbilityInbox = value; OnPropertyChanged(nameof(AccessbilityInbox)); } }
        #endregion Footer

        #region App Menu
        public UserAccount CurrentUserAccount { get => currentUserAccount; set { currentUserAccount = value; OnPropertyChanged(nameof(CurrentUserAccount)); } }
        public bool HasMultipleAccounts { get => hasMultipleAccounts; set { hasMultipleAccounts = value; OnPropertyChanged(nameof(HasMultipleAccounts)); } }
        public List<SettingsMenu> SettingsMenuList { get => settingsMenuList; set { settingsMenuList = value; OnPropertyChanged(nameof(SettingsMenuList)); } }
        public List<SettingsMenu> SettingsSubMenuList { get => settingsSubMenuList; set { settingsSubMenuList = value; OnPropertyChanged(nameof(SettingsSubMenuList)); } }
        public string SettingsSubMenuIcon { get => settingsSubMenuIcon; set { settingsSubMenuIcon = value; OnPropertyChanged(nameof(SettingsSubMenuIcon)); } }
        public string SettingsSubMenuTitle { get => settingsSubMenuTitle; set { settingsSubMenuTitle = value; OnPropertyChanged(nameof(SettingsSubMenuTitle)); } }
        /// <summary>
        /// Set with webPageTitle when Forms or Legal is picked from the menu while the web forms
        /// page is already showing, so that page reloads instead of navigating.
        /// </summary>
        public bool ReloadWebPage { get; set; }
        /// <summary>
        /// A plain field, so it raises no change itself. OnAppMenuItemSelected sets it before
        /// raising ReloadWebPage, so the page reads the new title when it reloads.
        /// </summary>
        public string webPageTitle;
        #endregion App Menu

        #region Alert Popup
        public bool IsAlertPopupVisible { get => isAlertPopupVisible; set { isAlertPopupVisible = value; OnPropertyChanged(nameof(IsAlertPopupVisible)); } }
        public string AlertTitleImage { get => alertTitleImage; set { alertTitleImage = value; OnPropertyChanged(nameof(AlertTitleImage)); } }
        public string AlertTitle { get => alertTitle; set { alertTitle = value; OnPropertyChanged(nameof(AlertTitle)); } }
        /// <summary>
        /// Also the text of the text popup (tooltips and disclosures).
        /// </summary>
        public string AlertMessage { get => alertMessage; set { alertMessage = value; OnPropertyChanged(nameof(AlertMessage)); } }
        public string AlertButtonText { get => alertButtonText; set { alertButtonText = value; OnPropertyChanged(nameof(AlertButtonText)); } }
        public bool HasAlertButton { get => hasAlertButton; set { hasAlertButton = value; OnPropertyChanged(nameof(HasAlertButton)); } }
        public bool HasAlertCloseButton { get => hasAlertCloseButton; set { hasAlertCloseButton = value; OnPropertyChanged(nameof(HasAlertCloseButton)); } }
        #endregion Alert Popup

        #region Text Popup
        public bool IsTextPopupVisible { get => isTextPopupVisible; set { isTextPopupVisible = value; OnPropertyChanged(nameof(IsTextPopupVisible)); } }
        #endregion Text Popup

        #region Error Popup
        public bool IsErrorPopupVisible { get => isErrorPopupVisible; set { isErrorPopupVisible = value; OnPropertyChanged(nameof(IsErrorPopupVisible)); } }
        public string ErrorTitle { get => errorTitle; set { errorTitle = value; OnPropertyChanged(nameof(ErrorTitle)); } }
        public string ErrorMessage1 { get => errorMessage1; set { errorMessage1 = value; OnPropertyChanged(nameof(ErrorMessage1)); } }
        public FormattedString ErrorMessage2 { get => errorMessage2; set { errorMessage2 = value; OnPropertyChanged(nameof(ErrorMessage2)); } }
        #endregion Error Popup

        #region Warning Popup
        public bool IsWarningPopupVisible { get => isWarningPopupVisible; set { isWarningPopupVisible = value; OnPropertyChanged(nameof(IsWarningPopupVisible)); } }
        public string WarningTitle { get => warningTitle; set { warningTitle = value; OnPropertyChanged(nameof(WarningTitle)); } }
        public string WarningMessage1 { get => warningMessage1; set { warningMessage1 = value; OnPropertyChanged(nameof(WarningMessage1)); } }
        public string WarningMessage2 { get => warningMessage2; set { warningMessage2 = value; OnPropertyChanged(nameof(WarningMessage2)); } }
        public string WarningButtonContinue { get => warningButtonContinue; set { warningButtonContinue = value; OnPropertyChanged(nameof(WarningButtonContinue)); } }
        public string WarningButtonCancel { get => warningButtonCancel; set { warningButtonCancel = value; OnPropertyChanged(nameof(WarningButtonCancel)); } }
        #endregion Warning Popup

        #region Session & Errors
        /// <summary>
        /// BaseView shows ErrorMessage (or the generic text) in an alert when this turns true, then
        /// resets it.
        /// </summary>
        public bool DisplayError { get => displayError; set { displayError = value; OnPropertyChanged(nameof(DisplayError)); } }
        public string ErrorMessage { get => errorMessage; set { errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); } }
        /// <summary>
        /// BaseView shows the session-timeout alert when this turns true, then calls Logout.
        /// </summary>
        public bool DisplayAuthenticationError { get => displayAuthenticationError; set { displayAuthenticationError = value; OnPropertyChanged(nameof(DisplayAuthenticationError)); } }
        #endregion Session & Errors

        #region Biometrics
        public bool IsBiometricsLoginEnabled { get => isBiometricsLoginEnabled; set { isBiometricsLoginEnabled = value; OnPropertyChanged(nameof(IsBiometricsLoginEnabled)); } }
        /// <summary>
        /// Setting it blank makes BaseView fill it (and BioMetricsAuthenticationSource) for the
        /// device.
        /// </summary>
        public string BioMetricsType { get => bioMetricsType; set { bioMetricsType = value; OnPropertyChanged(nameof(BioMetricsType)); } }
        public string BioMetricsAuthenticationSource { get => bioMetricsAuthenticationSource; set { bioMetricsAuthenticationSource = value; OnPropertyChanged(nameof(BioMetricsAuthenticationSource)); } }
        public string BioMetricsSettingsText { get => bioMetricsSettingsText; set { bioMetricsSettingsText = value; OnPropertyChanged(nameof(BioMetricsSettingsText)); } }
        public string BioMetricsSetupText { get => bioMetricsSetupText; set { bioMetricsSetupText = value; OnPropertyChanged(nameof(BioMetricsSetupText)); } }
        public bool IsSetupDeviceBiometricsPopupVisible { get => isSetupDeviceBiometricsPopupVisible; set { isSetupDeviceBiometricsPopupVisible = value; OnPropertyChanged(nameof(IsSetupDeviceBiometricsPopupVisible)); } }
        #endregion Biometrics

        #region Country Restriction
        public bool IsLoginOutsideAllowedCountries { get => isLoginOutsideAllowedCountries; set { isLoginOutsideAllowedCountries = value; OnPropertyChanged(nameof(IsLoginOutsideAllowedCountries)); } }
        public FormattedString ContactUsMessage { get => contactUsMessage; set { contactUsMessage = value; OnPropertyChanged(nameof(ContactUsMessage)); } }
        #endregion Country Restriction

        #region Agent Card
        public string ServicingAgentName { get => servicingAgentName; set { servicingAgentName = value; OnPropertyChanged(nameof(ServicingAgentName)); } }
        public string ServicingAgentSubText { get => servicingAgentSubText; set { servicingAgentSubText = value; OnPropertyChanged(nameof(ServicingAgentSubText)); } }
        public string ServicingAgentPhone { get => servicingAgentPhone; set { servicingAgentPhone = value; OnPropertyChanged(nameof(ServicingAgentPhone)); } }
        public string ServicingAgentEmail { get => servicingAgentEmail; set { servicingAgentEmail = value; OnPropertyChanged(nameof(ServicingAgentEmail)); } }
        public bool IsAgentNameVisible { get => isAgentNameVisible; set { isAgentNameVisible = value; OnPropertyChanged(nameof(IsAgentNameVisible)); } }
        public bool IsServicingAgentSubTextVisible { get => isServicingAgentSubTextVisible; set { isServicingAgentSubTextVisible = value; OnPropertyChanged(nameof(IsServicingAgentSubTextVisible)); } }
        public bool IsRequestAgentTextVisible { get => isRequestAgentTextVisible; set { isRequestAgentTextVisible = value; OnPropertyChanged(nameof(IsRequestAgentTextVisible)); } }
        public bool IsAgentCardStackVisible { get => isAgentCardStackVisible; set { isAgentCardStackVisible = value; OnPropertyChanged(nameof(IsAgentCardStackVisible)); } }
        public bool IsAgentEmailVisible { get => isAgentEmailVisible; set { isAgentEmailVisible = value; OnPropertyChanged(nameof(IsAgentEmailVisible)); } }
        public bool IsAgentPhoneVisible { get => isAgentPhoneVisible; set { isAgentPhoneVisible = value; OnPropertyChanged(nameof(IsAgentPhoneVisible)); } }
        public bool IsAgentShareVisible { get => isAgentShareVisible; set { isAgentShareVisible = value; OnPropertyChanged(nameof(IsAgentShareVisible)); } }
        public bool IsAgentInfoVisible { get => isAgentInfoVisible; set { isAgentInfoVisible = value; OnPropertyChanged(nameof(IsAgentInfoVisible)); } }
        #endregion Agent Card

        #region TPA Card
        public bool HasTPADetails { get => hasTPADetails; set { hasTPADetails = value; OnPropertyChanged(nameof(HasTPADetails)); } }
        public string TPAEmployeeName { get => tpaEmployeeName; set { tpaEmployeeName = value; OnPropertyChanged(nameof(TPAEmployeeName)); } }
        public string TPAAgentName { get => tpaAgentName; set { tpaAgentName = value; OnPropertyChanged(nameof(TPAAgentName)); } }
        public bool IsTPAAgentCardStackVisible { get => isTPAAgentCardStackVisible; set { isTPAAgentCardStackVisible = value; OnPropertyChanged(nameof(IsTPAAgentCardStackVisible)); } }
        public bool IsTPAAgentEmailVisible { get => isTPAAgentEmailVisible; set { isTPAAgentEmailVisible = value; OnPropertyChanged(nameof(IsTPAAgentEmailVisible)); } }
        public bool IsTPAAgentPhoneVisible { get => isTPAAgentPhoneVisible; set { isTPAAgentPhoneVisible = value; OnPropertyChanged(nameof(IsTPAAgentPhoneVisible)); } }
        public bool IsTPAAgentWebsiteVisible { get => isTPAAgentWebsiteVisible; set { isTPAAgentWebsiteVisible = value; OnPropertyChanged(nameof(IsTPAAgentWebsiteVisible)); } }
        #endregion TPA Card

        #region New Business
        public ObservableCollection<NewBusinessPolicy> NewBusinessPolicyList { get => newBusinessPolicyList; set { newBusinessPolicyList = value; OnPropertyChanged(nameof(NewBusinessPolicyList)); } }
        public bool HasNewBusinessPolicies { get => hasNewBusinessPolicies; set { hasNewBusinessPolicies = value; OnPropertyChanged(nameof(HasNewBusinessPolicies)); } }
        #endregion New Business

        #region Preferences
        public ObservableCollection<Notifications> PreferencesList { get => preferencesList; set { preferencesList = value; OnPropertyChanged(nameof(PreferencesList)); } }
        #endregion Preferences

        #region Calendar
        public DateTime CalendarMinimumDate { get => calendarMinimumDate; set { calendarMinimumDate = value; OnPropertyChanged(nameof(CalendarMinimumDate)); } }
        public DateTime CalendarMaximumDate { get => calendarMaximumDate; set { calendarMaximumDate = value; OnPropertyChanged(nameof(CalendarMaximumDate)); } }
        #endregion Calendar

        #region Empty Data
        public string EmptyDataImage { get => emptyDataImage; set { emptyDataImage = value; OnPropertyChanged(nameof(EmptyDataImage)); } }
        public string EmptyDataText { get => emptyDataText; set { emptyDataText = value; OnPropertyChanged(nameof(EmptyDataText)); } }
        public string EmptyDataSubText { get => emptyDataSubText; set { emptyDataSubText = value; OnPropertyChanged(nameof(EmptyDataSubText)); } }
        public string EmptyDataSubText1 { get => emptyDataSubText1; set { emptyDataSubText1 = value; OnPropertyChanged(nameof(EmptyDataSubText1)); } }
        #endregion Empty Data

        #region Registration Helpers
        public string AccessibilityNext { get => accessibilityNext; set { accessibilityNext = value; OnPropertyChanged(nameof(AccessibilityNext)); } }
        public bool IsEmailAvailableForRegistration { get => isEmailAvailableForRegistration; set { isEmailAvailableForRegistration = value; OnPropertyChanged(nameof(IsEmailAvailableForRegistration)); } }
        public bool IsValidEmail { get => isValidEmail; set { isValidEmail = value; OnPropertyChanged(nameof(IsValidEmail)); } }
        public bool IsValidMobile { get => isValidMobile; set { isValidMobile = value; OnPropertyChanged(nameof(IsValidMobile)); } }
        #endregion Registration Helpers

        #endregion Properties

        #region Lifecycle
        /// <summary>
        /// Called once by the page locator after the view is bound. Fills the state every page
        /// shares: the country restriction and the app menu of a signed-in user.
        /// </summary>
        public virtual void Init(params object[] args)
        {
            try
            {
                // Inverts the facade flag; the contact message is built only when the login comes
                // from outside the allowed countries.
                IsLoginOutsideAllowedCountries = !BusinessFacade.Instance.IsLoginInsideAllowedCountries;
                if (IsLoginOutsideAllowedCountries)
                {
                    // Built here so any page can show the blocked-feature text without building it
                    // itself.
                    SetContactUsMessage();
                }

                // Runs whatever the country result; before sign-in it leaves the menu empty.
                FillAppMenu();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Called by BaseView each time the page appears. Overrides set Navigator.CurrentPage.
        /// </summary>
        public virtual void OnAppearing()
        {
        }

        /// <summary>
        /// Called by BaseView each time the page disappears.
        /// </summary>
        public virtual void OnDisappearing()
        {
        }
        #endregion Lifecycle

        #region App Menu Methods
        /// <summary>
        /// Builds the app menu for the signed-in account; nothing is shown before sign-in.
        /// </summary>
        private void FillAppMenu()
        {
            var userAccounts = BusinessFacade.Instance.UserAccountList;
            // Without a valid account the menu properties stay null and the menu has nothing to
            // show.
            if (!userAccounts.HasValidItem())
            {
                return;
            }

            // Example: two accounts with neither flagged current give the first as current and
            // HasMultipleAccounts true.
            CurrentUserAccount = userAccounts.FirstOrDefault(item => item.IsCurrentUserAccount) ?? userAccounts.FirstOrDefault();
            HasMultipleAccounts = userAccounts.Count > 1;

            // These titles are also the keys OnAppMenuItemSelected switches on, so a renamed title
            // must be renamed there too. My Account has no case there; it only opens the sub-menu.
            SettingsMenuList = new List<SettingsMenu>
            {
                new SettingsMenu { Title = "My Account", IconSource = "account_icon.png", HasSubMenu = true, AccessibilitySettings = "My Account" },
                new SettingsMenu { Title = "Contact Us", IconSource = "contact_icon.png", AccessibilitySettings = "Contact Us" },
                new SettingsMenu { Title = "Forms", IconSource = "forms_icon.png", AccessibilitySettings = "Forms" },
                new SettingsMenu { Title = "Legal", IconSource = "legal_icon.png", AccessibilitySettings = "Legal" },
                new SettingsMenu { Title = "Logout", IconSource = "logout_icon.png", AccessibilitySettings = "Logout" }
            };

            SettingsSubMenuIcon = "account_icon.png";
            SettingsSubMenuTitle = "My Account";
            // The sub-menu titles are routed by the same switch as the main menu.
            SettingsSubMenuList = new List<SettingsMenu>
            {
                new SettingsMenu { Title = "Preferences", AccessibilitySettings = "Preferences" },
                new SettingsMenu { Title = "Security & Login", AccessibilitySettings = "Security & Login" }
            };
        }

        /// <summary>
        /// Routes a tapped app menu item. "My Account" only opens the sub-menu, which the view
        /// slides in itself.
        /// </summary>
        public async Task OnAppMenuItemSelected(SettingsMenu menuItem)
        {
            // A tap while a navigation is under way is dropped, not queued.
            if (menuItem == null || Navigator.IsBusy)
            {
                return;
            }

            try
            {
                // Logged before routing, so every tap counts, My Account included.
                AnalyticsService.LogEventsToGoogleAnalytics("App Menu", "App Menu", "App Menu - " + menuItem.Title);
                switch (menuItem.Title)
                {
                    case "Contact Us":
                        await Navigator.NavigateTo(PageName.ContactUsView);
                        break;
                    case "Forms":
                    case "Legal":
                        // CurrentPage is what the OnAppearing overrides last recorded, so this
                        // tells whether the web forms page is the one on screen.
                        if (Navigator.CurrentPage == PageName.WebFormsView)
                        {
                            // The page is already showing, so it reloads with the other title.
                            ReloadWebPage = true;
                            webPageTitle = menuItem.Title;
                            // Raised by hand because ReloadWebPage is an auto-property with no
                            // notification of its own.
                            OnPropertyChanged(nameof(ReloadWebPage));
                        }
                        else
                        {
                            await Navigator.NavigateTo(PageName.WebFormsView, menuItem.Title);
                        }
                        break;
                    case "Logout":
                        // Called with isAccountDeleted false, so the stored credentials and
                        // biometric settings stay.
                        Logout();
                        break;
                    case "Preferences":
                        // Preferences and Security & Login are the sub-menu items; they reach the
                        // same switch.
                        await Navigator.NavigateTo(PageName.PreferencesView);
                        break;
                    case "Security & Login":
                        await Navigator.NavigateTo(PageName.LoginSettingsView);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        #endregion App Menu Methods

        #region Popup Methods
        /// <summary>
        /// Fills and shows the alert popup; hasAlertButton shows its action button.
        /// </summary>
        public void DisplayAlertPopup(string titleImage, string title, string message, bool hasAlertButton)
        {
            // The title image, title and message are replaced on each call; only the button text
            // below may carry over.
            AlertTitleImage = titleImage;
            AlertTitle = title;
            AlertMessage = message;
            HasAlertButton = hasAlertButton;
            // Keeps any text a page put in AlertButtonText before the call and falls back to Ok
            // only when it is blank. The text then stays for later alerts on the same page.
            AlertButtonText = string.IsNullOrWhiteSpace(AlertButtonText) ? "Ok" : AlertButtonText;
            IsAlertPopupVisible = true;
        }

        /// <summary>
        /// Virtual so a page can act on closing; the base only hides the popup.
        /// </summary>
        protected virtual void ExecuteCloseAlertPopupCommand()
        {
            IsAlertPopupVisible = false;
        }

        protected virtual void ExecuteCloseErrorPopupCommand()
        {
            IsErrorPopupVisible = false;
        }

        /// <summary>
        /// Fills and shows the warning popup with its two buttons.
        /// </summary>
        public void DisplayWarningPopup(string title, string message1, string message2, string continueText, string cancelText)
        {
            // All five texts are replaced on each call, so nothing carries over from an earlier
            // warning.
            WarningTitle = title;
            WarningMessage1 = message1;
            WarningMessage2 = message2;
            WarningButtonContinue = continueText;
            WarningButtonCancel = cancelText;
            IsWarningPopupVisible = true;
        }

        /// <summary>
        /// Continue and cancel both only hide the popup in the base; a page overrides the one whose
        /// action differs.
        /// </summary>
        protected virtual void ExecuteWarningPopupContinueCommand()
        {
            IsWarningPopupVisible = false;
        }

        protected virtual void ExecuteWarningPopupCancelCommand()
        {
            IsWarningPopupVisible = false;
        }

        /// <summary>
        /// Shows a tooltip's or disclosure's text. The parameter is "TOOLTIP" plus the item's name;
        /// the text comes from the master configuration's tooltip list when it has one, else from
        /// the parameter itself.
        /// </summary>
        protected virtual async Task ExecuteDisplayTextPopupCommand(object parameter)
        {
            // Example: "TOOLTIPCash Value" looks up "Cash Value" and, as the base lookup returns
            // null, shows "Cash Value" itself. A parameter without the prefix is used whole, and
            // null becomes an empty text.
            var key = parameter?.ToString() ?? string.Empty;
            var text = key.StartsWith("TOOLTIP") ? key.Substring("TOOLTIP".Length) : key;
            AlertMessage = await GetTooltipText(text) ?? text;
            // The text popup shares AlertMessage with the alert popup, so showing one overwrites
            // the other's text.
            IsTextPopupVisible = true;
        }

        /// <summary>
        /// Looks a tooltip text up by name; null when there is none. Pages with their own texts
        /// override it.
        /// </summary>
        protected virtual Task<string> GetTooltipText(string name)
        {
            // A null result makes ExecuteDisplayTextPopupCommand show the name itself.
            return Task.FromResult<string>(null);
        }
        #endregion Popup Methods

        #region Session Methods
        /// <summary>
        /// Clears the signed-in state and returns to the root page (login, or the first-time
        /// landing page). isAccountDeleted also removes the stored credentials, remember-me and
        /// biometric settings, as after deleting the account or changing the password.
        /// </summary>
        public void Logout(bool isAccountDeleted = false)
        {
            try
            {
                // The Logout event is logged before anything is cleared.
                AnalyticsService.LogEventsToGoogleAnalytics("Logout", "App Menu", "Logout");
                // The first argument is true here, where LoadUserAccount passes false when it
                // switches accounts.
                ConfigurationHandler.ClearLoginData(true, isAccountDeleted);
                // Set before navigating, so the root page can tell it was reached by logging out.
                BusinessFacade.Instance.IsNavigationFromLogout = true;
                // If the clearing throws, the catch logs it and this navigation does not happen.
                Navigator.NavigateBackToRootView();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// True when the device has a network connection; otherwise showError shows the error
        /// alert.
        /// </summary>
        public bool IsNetworkAvailable(bool showError)
        {
            // Only full internet access counts; constrained or local-only access reports
            // unavailable.
            var isAvailable = Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
            if (!isAvailable && showError)
            {
                // Set before DisplayError because BaseView reads ErrorMessage when the flag turns
                // true.
                ErrorMessage = "No internet connection. Please check your network settings and try again.";
                DisplayError = true;
            }
            return isAvailable;
        }

        /// <summary>
        /// Opens the upgrade page when the store has a newer version (and the user did not skip
        /// it in the last 24 hours); true when it did.
        /// </summary>
        public async Task<bool> CheckForAppUpgrade(bool showLoader)
        {
            try
            {
                // Setting it to showLoader means a false argument also clears a loader that is
                // already showing; the finally block resets it only when this call showed it.
                IsLoading = showLoader;
                if (!await ConfigurationHandler.IsNewVersionAvailable())
                {
                    // No new version means no navigation, and the caller carries on with its own
                    // flow.
                    return false;
                }

                // Navigates before reporting true, so a caller that gets true should stop its own
                // flow.
                await Navigator.NavigateTo(PageName.AppUpgradeView);
                return true;
            }
            catch (Exception ex)
            {
                // A failing check counts as no new version, so it never blocks the caller.
                Logger.LogError(ex);
                return false;
            }
            finally
            {
                if (showLoader)
                {
                    IsLoading = false;
                }
            }
        }
        #endregion Session Methods

        #region Biometrics Methods
        /// <summary>
        /// Fills the biometric labels for this device and the switch from the stored flag: on only
        /// when the device has biometrics enrolled and the user turned it on.
        /// </summary>
        public async Task FillBioMetricsAuthenticationSettings()
        {
            try
            {
                // A blank type makes BaseView fill the type and source for the device.
                BioMetricsType = string.Empty;
                // If nothing filled the type while the blank was being set, the labels fall back
                // to Fingerprint Login.
                var type = string.IsNullOrWhiteSpace(BioMetricsType) ? "Fingerprint Login" : BioMetricsType;
                BioMetricsSettingsText = $"Enable {type}";
                BioMetricsSetupText = $"{type} is not set up on this device. Please enable it in your device settings to use it.";

                // Both must hold for the switch to show on: biometrics enrolled on the device and
                // the stored flag on.
                var isEnrolled = await AuthenticationHandler.IsBiometricScanSetupInDevice();
                IsBiometricsLoginEnabled = isEnrolled && AuthenticationHandler.GetBiometricsLoginEnabledFlag();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Runs when the biometric switch moves. Turning it on needs enrolled biometrics (else the
        /// device-setup popup shows) and one successful scan; the stored flag follows the switch.
        /// </summary>
        public async Task OnBiometricsSwitchToggled()
        {
            try
            {
                // Turning the switch off only stores false; no scan is asked for.
                if (!IsBiometricsLoginEnabled)
                {
                    AuthenticationHandler.SaveBiometricsLoginEnabledFlag(false);
                    return;
                }

                // Already stored as on: the switch was only set to match it.
                if (AuthenticationHandler.GetBiometricsLoginEnabledFlag())
                {
                    // Leaving here keeps the stored flag on without asking for a second scan.
                    return;
                }

                // Not enrolled: the switch is put back off, and the popup can lead to the device
                // settings through CloseSetupDeviceBiometricsPopupCommand.
                if (!await AuthenticationHandler.IsBiometricScanSetupInDevice())
                {
                    IsBiometricsLoginEnabled = false;
                    IsSetupDeviceBiometricsPopupVisible = true;
                    return;
                }

                // The scan result is stored and mirrored on the switch, so a scan that returns
                // false leaves both off.
                var isAuthenticated = await AuthenticationHandler.PerformBiometricScan(BioMetricsAuthenticationSource);
                AuthenticationHandler.SaveBiometricsLoginEnabledFlag(isAuthenticated);
                IsBiometricsLoginEnabled = isAuthenticated;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        #endregion Biometrics Methods

        #region Agent & TPA Methods
        /// <summary>
        /// Fills the agent card from a policy's servicing agent.
        /// </summary>
        public void SetupAgentCard(Policy policy)
        {
            // A null policy gives empty fields, which hides the name, phone, email and share and
            // shows the request-agent text.
            ServicingAgentName = policy?.ServicingAgentName?.Trim().ToPascalCase() ?? string.Empty;
            ServicingAgentPhone = policy?.ServicingAgentPhone?.Trim() ?? string.Empty;
            ServicingAgentEmail = policy?.ServicingAgentEmail?.Trim() ?? string.Empty;
            // The sub-text is fixed; whether it shows depends only on the name.
            ServicingAgentSubText = "Servicing Agent";

            var hasName = !string.IsNullOrWhiteSpace(ServicingAgentName);
            IsAgentNameVisible = IsServicingAgentSubTextVisible = hasName;
            IsRequestAgentTextVisible = !hasName;
            IsAgentPhoneVisible = !string.IsNullOrWhiteSpace(ServicingAgentPhone);
            IsAgentEmailVisible = !string.IsNullOrWhiteSpace(ServicingAgentEmail);
            IsAgentCardStackVisible = IsAgentPhoneVisible || IsAgentEmailVisible;
            // Example: a name and a phone but no email shows the name, the phone and share; a name
            // alone shows neither the contact stack nor share.
            IsAgentShareVisible = hasName && IsAgentCardStackVisible;
        }

        /// <summary>
        /// Shows the agent card when the policies in view share one servicing agent: the current
        /// policy on the policy details page, every active policy elsewhere.
        /// </summary>
        public void SetAgentCardVisibility(PageName pageName)
        {
            var policies = GetPoliciesForPage(pageName);
            // Policies without an agent name are left out before counting, so they can't make the
            // count zero or two.
            var agentPolicies = policies.Where(p => !string.IsNullOrWhiteSpace(p.ServicingAgentName)).ToList();
            // Names are compared trimmed and upper-cased, so "Agent X" and "AGENT X " count as one
            // agent.
            var agentCount = agentPolicies.Select(p => p.ServicingAgentName.Trim().ToUpper()).Distinct().Count();

            // With one agent, the first policy carrying that name supplies the phone and email.
            // With none or several, null clears the card and IsAgentInfoVisible hides it.
            SetupAgentCard(agentCount == 1 ? agentPolicies.First() : null);
            IsAgentInfoVisible = agentCount == 1;
        }

        /// <summary>
        /// Shows the TPA card from the customer's TPA list, narrowed to the current policy on the
        /// policy details page.
        /// </summary>
        public void SetTPAAgentCardVisibility(PageName pageName)
        {
            var tpaList = BusinessFacade.Instance.CurrentCustomer?.TPAAgentCardList;
            // Narrowing happens only on the details page; every other page takes the customer's
            // TPA list whole.
            if (tpaList.HasValidItem() && pageName == PageName.PolicyDetailsView)
            {
                var policyNumbers = GetPoliciesForPage(pageName).Select(p => p.PolicyNumber).ToList();
                // TpaPolicynumber must equal one of the current policy numbers exactly; an empty
                // result hides the card.
                tpaList = tpaList.Where(t => policyNumbers.Contains(t.TpaPolicynumber)).ToList();
            }

            // Only the first entry is shown, and it is also the one the phone, email, share and
            // website commands use.
            currentTPAAgent = tpaList.HasValidItem() ? tpaList.First() : null;
            HasTPADetails = currentTPAAgent != null;
            // With no entry, the names and visibilities keep their previous values; HasTPADetails
            // being false is what hides the card.
            if (!HasTPADetails)
            {
                return;
            }

            TPAEmployeeName = currentTPAAgent.TpaEmployerName;
            TPAAgentName = currentTPAAgent.TpaName;
            IsTPAAgentPhoneVisible = !string.IsNullOrWhiteSpace(currentTPAAgent.TpaPhoneNumber);
            IsTPAAgentEmailVisible = !string.IsNullOrWhiteSpace(currentTPAAgent.TpaEmail);
            IsTPAAgentWebsiteVisible = !string.IsNullOrWhiteSpace(currentTPAAgent.TpaUrl);
            // The contact stack shows when at least one of phone, email or website is present.
            IsTPAAgentCardStackVisible = IsTPAAgentPhoneVisible || IsTPAAgentEmailVisible || IsTPAAgentWebsiteVisible;
        }

        private static List<Policy> GetPoliciesForPage(PageName pageName)
        {
            // With no customer loaded the list is empty, so callers need no null check.
            var policyList = BusinessFacade.Instance.CurrentCustomer?.PolicyList ?? new List<Policy>();
            if (pageName == PageName.PolicyDetailsView)
            {
                // Relies on ExecutePolicyCardCommand having flagged exactly the tapped policy.
                return policyList.Where(p => p.IsCurrentPolicy).ToList();
            }
            // Other pages take every policy that is active, has information and is not a pending
            // application (an NB system code).
            return policyList.Where(p => !p.IsInactive && !p.IsNoInfo && !Constants.SystemCode.NB_CODES.Contains(p.SystemCode)).ToList();
        }
        #endregion Agent & TPA Methods

        #region Policy Methods
        /// <summary>
        /// Loads the signed-in account's customer record into BusinessFacade.CurrentCustomer and
        /// starts the per-policy detail loads and the policy-role load (PolicyTasks, keyed by policy
        /// number and "PolicyRole"), which later pages wait on.
        /// </summary>
        public async Task GetUserPolicyInformation()
        {
            // With no flagged account the ProfileId passed to the service is null.
            var userAccount = BusinessFacade.Instance.UserAccountList?.FirstOrDefault(item => item.IsCurrentUserAccount);
            var response = await CustomerManagerHandler.GetCustomerDetails(userAccount?.ProfileId);
            // On failure CurrentCustomer is left as it was and only a session timeout is flagged.
            // LoadUserAccount reads CurrentCustomer afterwards to tell whether the load worked.
            if (response == null || !response.IsSuccess || !(response.Result?.CustomersDetailsList).HasValidItem())
            {
                if (response?.ErrorMessage == SESSION_TIMEOUT)
                {
                    DisplayAuthenticationError = true;
                }
                return;
            }

            // Prefers the record whose PartyId matches the account's ProfileId. With no account
            // every record matches, and without a match the first record is taken.
            var customer = response.Result.CustomersDetailsList.FirstOrDefault(c => userAccount == null || c.PartyId == userAccount.ProfileId)
                           ?? response.Result.CustomersDetailsList.First();
            // An empty list replaces a missing one, so StartPolicyTasks and the callers can query
            // it directly.
            customer.PolicyList ??= new List<Policy>();
            // Published before the tasks start, since they write into this same object's policies.
            BusinessFacade.Instance.CurrentCustomer = customer;

            // Returns once the tasks are started; their results arrive later through PolicyTasks.
            StartPolicyTasks(customer);
        }

        private void StartPolicyTasks(Customer customer)
        {
            // A fresh source replaces the facade's one on each load.
            BusinessFacade.Instance.PolicyTaskCancellationTokenSource = new CancellationTokenSource();
            var tasks = new Dictionary<string, Task>();

            // Pending applications get no detail load.
            foreach (var policy in customer.PolicyList.Where(p => !Constants.SystemCode.NB_CODES.Contains(p.SystemCode)))
            {
                // A repeated policy number keeps the first policy's task; the duplicate policy
                // gets no details.
                if (tasks.ContainsKey(policy.PolicyNumber))
                {
                    continue;
                }

                // Runs on the thread pool and is not awaited here. Details are written into the
                // policy only on success, and an exception stays in the stored task for whoever
                // awaits it.
                tasks[policy.PolicyNumber] = Task.Run(async () =>
                {
                    var details = await PolicyManagerHandler.FetchPolicyInformation(policy);
                    if (details.IsSuccess)
                    {
                        policy.PolicyDetails = details.Result;
                    }
                });
            }

            // Shares the dictionary with the policy numbers under the fixed key PolicyRole.
            tasks["PolicyRole"] = Task.Run(async () =>
            {
                var roles = await CustomerManagerHandler.GetPolicyRoleDetails();
                // A failed or empty role answer leaves every policy's owners, insured and
                // beneficiaries as they were.
                if (roles == null || !roles.IsSuccess || !(roles.Result?.Policies).HasValidItem())
                {
                    return;
                }

                foreach (var role in roles.Result.Policies)
                {
                    // Roles for policies the customer record lacks are skipped; a repeated number
                    // updates only the first matching policy.
                    var policy = customer.PolicyList.FirstOrDefault(p => p.PolicyNumber == role.PolicyNumber);
                    if (policy == null)
                    {
                        continue;
                    }
                    policy.Owners = role.Owners;
                    policy.Insured = role.Insured;
                    policy.BeneficiaryDetails = role.BeneficiaryDetails;
                    policy.BusinessValidationFlag = role.BusinessValidationFlag;
                }
            });

            // Assigned only after every task has started; until then readers see the previous
            // dictionary.
            BusinessFacade.Instance.PolicyTasks = tasks;
        }

        /// <summary>
        /// The premium due date of a policy as sent by the service (formatted by the caller).
        /// </summary>
        public string GetPaymentDueDate(Policy policy)
        {
            if (policy == null)
            {
                return string.Empty;
            }
            // Example: a blank scheduled date and a set next payment date give the next payment
            // date; a scheduled date, when present, always wins.
            return string.IsNullOrWhiteSpace(policy.NextScheduledPaymentDate) ? policy.NextPaymentDate : policy.NextScheduledPaymentDate;
        }

        /// <summary>
        /// The message of an inactive policy card, ending with the service number.
        /// </summary>
        public FormattedString SetInactiveMessage(bool isNoInfo, bool isInactive)
        {
            // isNoInfo wins when both flags are set; with neither flag the cannot-be-viewed text
            // is used.
            var message = isNoInfo ? "Information for this policy is not available online. For details, please call us at "
                          : isInactive ? "This policy is no longer active. For questions, please call us at "
                          : "This policy cannot be viewed online. For details, please call us at ";
            // The same three-span pattern as the contact messages: gray text, the tappable service
            // number, then the closing period.
            return new FormattedString
            {
                Spans =
                {
                    GetRegularTextSpan(message, "#616365", 14),
                    GetServicePhoneSpan(SERVICE_PHONE_NUMBER),
                    GetRegularTextSpan(".", "#616365", 14)
                }
            };
        }

        /// <summary>
        /// The card list of pending applications.
        /// </summary>
        public ObservableCollection<NewBusinessPolicy> GetNewBusinessPolicyList(List<Policy> policies)
        {
            var list = new ObservableCollection<NewBusinessPolicy>();
            // Null and empty input both leave HasNewBusinessPolicies false.
            if (policies == null)
            {
                HasNewBusinessPolicies = false;
                return list;
            }

            foreach (var policy in policies)
            {
                // Only the number and product class are copied. The input is not filtered, so
                // callers pass the pending applications themselves.
                list.Add(new NewBusinessPolicy { PolicyNumber = policy.PolicyNumber, ProductClass = policy.ProductClass });
            }
            HasNewBusinessPolicies = list.Count > 0;
            return list;
        }

        /// <summary>
        /// Opens the status page of a pending application; taps while a navigation is under way are
        /// dropped.
        /// </summary>
        public async Task NavigateToNBPolicyStatus(NewBusinessPolicy nbPolicy)
        {
            if (nbPolicy == null || Navigator.IsBusy)
            {
                return;
            }
            await Navigator.NavigateTo(PageName.NewBusinessPolicyStatusView, nbPolicy);
        }

        /// <summary>
        /// Opens the payment page for a returned payment's policy (its loan or premium due).
        /// </summary>
        public async Task MakePaymentForReturnedPayment(ReturnedPaymentInfo returnedPayment)
        {
            if (returnedPayment == null || Navigator.IsBusy)
            {
                return;
            }

            // Set before the try, so the finally block hides it on every exit after this point.
            IsLoading = true;
            try
            {
                var response = await PaymentHandler.GetPaymentInfoList();
                // A failed or empty list shows the service's error, or the generic text when it
                // has none.
                if (response == null || !response.IsSuccess || !response.Result.HasValidItem())
                {
                    ErrorMessage = response?.ErrorMessage;
                    DisplayError = true;
                    return;
                }

                // Matched by the generic type ("Premium" or "Loan"), as a premium due may also be
                // sent as "NET DUE".
                var isLoan = returnedPayment.PaymentTypeLegend?.ToUpper() == "LOAN";
                // Example: a returned loan with loan code L2 matches the same policy's Loan entry
                // with code L2; a blank code takes the policy's first Loan entry; a premium
                // ignores loan codes.
                var paymentInfo = response.Result.FirstOrDefault(p => p.PolicyNumber == returnedPayment.PolicyNumber
                                        && p.PaymentTypeGeneric == (isLoan ? "Loan" : "Premium")
                                        && (!isLoan || string.IsNullOrWhiteSpace(returnedPayment.LoanCode) || p.LoanCode == returnedPayment.LoanCode));
                if (paymentInfo == null)
                {
                    // No ErrorMessage is set here, so the alert shows whatever ErrorMessage
                    // already holds, else the generic text.
                    DisplayError = true;
                    return;
                }

                // Set on the entry from the fetched list, so the payment page treats it as a
                // one-off payment, not a new automatic one.
                paymentInfo.IsMakePayment = true;
                paymentInfo.IsNewAutoPayment = false;
                await Navigator.NavigateTo(PageName.ProcessPaymentView, paymentInfo, "make-payment");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Flags the tapped policy as the current one and opens its details; a deep link is handed
        /// on to the details page.
        /// </summary>
        protected virtual async Task ExecutePolicyCardCommand(object policyNumber, string deepLink = "")
        {
            // Anything but a string parameter is ignored.
            if (policyNumber is not string policyNo || Navigator.IsBusy)
            {
                return;
            }

            var policyList = BusinessFacade.Instance.CurrentCustomer?.PolicyList;
            if (!policyList.HasValidItem())
            {
                return;
            }

            // Clears the flag on every other policy, so exactly the tapped number is current,
            // which the details page relies on through GetPoliciesForPage.
            policyList.ForEach(p => p.IsCurrentPolicy = p.PolicyNumber == policyNo);
            AnalyticsService.LogEventsToGoogleAnalytics("Policy Card", "Home Page", "Home - Policy Card");
            if (string.IsNullOrWhiteSpace(deepLink))
            {
                await Navigator.NavigateTo(PageName.PolicyDetailsView);
            }
            else
            {
                // The deep link travels as the navigation argument.
                await Navigator.NavigateTo(PageName.PolicyDetailsView, deepLink);
            }
        }
        #endregion Policy Methods

        #region Sign-in Routing
        /// <summary>
        /// After sign-in: the welcome setup on the user's first login on this device, the account
        /// choice when the user has several accounts, else the single account's landing page.
        /// </summary>
        protected async Task ContinueLoginRouting()
        {
            var accounts = BusinessFacade.Instance.UserAccountList;
            if (!accounts.HasValidItem())
            {
                // No accounts: as ErrorMessage is not set here, the alert shows the generic text
                // unless an earlier message is still held.
                DisplayError = true;
                return;
            }

            // Welcome setup not yet done: the flagged or first account is loaded before the
            // welcome page opens. A failed load stays on this page with the error LoadUserAccount
            // showed.
            if (!ConfigurationHandler.CheckDBLoginInfoValue(CustomerLoginRepositoryUpdateType.SetupWelcome))
            {
                if (await LoadUserAccount(accounts.FirstOrDefault(a => a.IsCurrentUserAccount) ?? accounts[0]))
                {
                    await Navigator.NavigateTo(PageName.WelcomeSetupView);
                    Navigator.ResetRootView();
                }
                return;
            }

            // Several accounts: the choice page loads the picked one, so nothing is loaded here.
            if (accounts.Count > 1)
            {
                await Navigator.NavigateTo(PageName.ChooseAccountView);
                Navigator.ResetRootView();
                return;
            }

            // A single account is loaded and, only if that worked, routed to its landing page.
            if (await LoadUserAccount(accounts[0]))
            {
                await NavigateToUserAccountLanding();
            }
        }

        /// <summary>
        /// Makes the account the current one and loads its customer record and policies (the
        /// cached data of another account is cleared first, the session is kept). False, with the
        /// error shown, when the record can't be loaded.
        /// </summary>
        protected async Task<bool> LoadUserAccount(UserAccount userAccount)
        {
            if (userAccount == null)
            {
                return false;
            }

            // A deep link kept from before sign-in outlives the cleared account data, for Home to follow.
            var deepLink = BusinessFacade.Instance.DeepLink;
            // Both arguments false, unlike Logout, which passes true first.
            ConfigurationHandler.ClearLoginData(false, false);
            // Puts back the deep link the clearing may have dropped.
            BusinessFacade.Instance.DeepLink = deepLink;
            // Compared by reference, so only this exact object becomes current.
            BusinessFacade.Instance.UserAccountList.ForEach(account => account.IsCurrentUserAccount = account == userAccount);

            // Stored before it is awaited, so other code can await the same load instead of
            // starting another.
            BusinessFacade.Instance.CustomerTask = GetUserPolicyInformation();
            await BusinessFacade.Instance.CustomerTask;

            var customer = BusinessFacade.Instance.CurrentCustomer;
            if (customer == null)
            {
                // A session timeout has already raised its own alert, so the generic error is not
                // added on top.
                if (!DisplayAuthenticationError)
                {
                    DisplayError = true;
                }
                return false;
            }

            // The account's pending applications, taken by NB system code from the fresh policy
            // list.
            userAccount.NewBusinessPolicyList = customer.PolicyList.Where(p => Constants.SystemCode.NB_CODES.Contains(p.SystemCode)).ToList();
            CurrentUserAccount = userAccount;
            return true;
        }

        /// <summary>
        /// The current account's first page: contact collection while its e-mail or mobile number
        /// is missing, the application list when it has only pending applications, else home. The
        /// pages behind it (up to the login page) are dropped.
        /// </summary>
        protected async Task NavigateToUserAccountLanding()
        {
            var customer = BusinessFacade.Instance.CurrentCustomer;
            if (customer == null)
            {
                return;
            }

            // EM and CP are the e-mail and mobile types of GetContactInfo; if either is missing,
            // contact collection comes first.
            if (string.IsNullOrWhiteSpace(GetContactInfo(customer, "EM")) || string.IsNullOrWhiteSpace(GetContactInfo(customer, "CP")))
            {
                await Navigator.NavigateTo(PageName.ContactCollectionView);
            }
            else if (customer.PolicyList.HasValidItem() && customer.PolicyList.All(p => Constants.SystemCode.NB_CODES.Contains(p.SystemCode)))
            {
                // Only pending applications; an empty policy list fails HasValidItem and goes home
                // instead.
                await Navigator.NavigateTo(PageName.NewBusinessPolicyListView);
            }
            else
            {
                await Navigator.NavigateTo(PageName.HomeView);
            }

            // ResetRootView keeps the login page and what lies above it (the welcome setup, the
            // account choice, the contact collection): those go too.
            Navigator.ResetRootView();
            // Removes pages from the second from the top down to index 1, keeping the root at 0
            // and the new landing page on top. Example: [Login, Welcome, Home] has Count 3, so i
            // starts at 1 and removes Welcome. Going downward keeps the indexes still to visit
            // valid.
            for (var i = Navigator.Navigation.NavigationStack.Count - 2; i > 0; i--)
            {
                Navigator.Navigation.RemovePage(Navigator.Navigation.NavigationStack[i]);
            }
        }

        /// <summary>
        /// The most recent contact of a type ("EM" e-mail, "CP" mobile, "HP" home phone).
        /// </summary>
        protected static string GetContactInfo(Customer customer, string contactType)
        {
            // The type matches by substring on its upper-cased form; blank infos are skipped and
            // the latest ContactUpdateDate wins. A null customer or contact list gives null, which
            // callers treat as missing.
            return customer?.Contacts?.Where(c => c.ContactType != null && c.ContactType.ToUpper().Contains(contactType) && !string.IsNullOrWhiteSpace(c.ContactInfo))
                                      .OrderByDescending(c => c.ContactUpdateDate)
                                      .FirstOrDefault()?.ContactInfo?.Trim();
        }
        #endregion Sign-in Routing

        #region Text Helpers
        public Span GetRegularTextSpan(string text, string colorHex, int fontSize = 14)
        {
            // colorHex goes through Color.FromArgb, so it takes the #RRGGBB texts used throughout.
            return new Span { Text = text, TextColor = Color.FromArgb(colorHex), FontSize = fontSize, FontFamily = "OSRegular" };
        }

        public Span GetBoldTextSpan(string text, string colorHex, int fontSize = 14)
        {
            // Same as the regular span, but in the semibold font family.
            return new Span { Text = text, TextColor = Color.FromArgb(colorHex), FontSize = fontSize, FontFamily = "OSSemibold" };
        }

        /// <summary>
        /// A tappable phone number that opens the dialler.
        /// </summary>
        public Span GetServicePhoneSpan(string phoneNumber, int fontSize = 14)
        {
            // Shown in the link colour, unlike the gray text spans around it.
            var span = GetRegularTextSpan(phoneNumber, "#3389A3", fontSize);
            // The tap runs PhoneDiallerCommand with this number, which strips its special
            // characters before dialling.
            span.GestureRecognizers.Add(new TapGestureRecognizer { Command = PhoneDiallerCommand, CommandParameter = phoneNumber });
            return span;
        }

        /// <summary>
        /// Shown where contact changes are blocked because the login comes from outside the
        /// allowed countries.
        /// </summary>
        public void SetContactUsMessage()
        {
            // The same message is used wherever the country restriction blocks a feature, so the
            // text lives here once.
            ContactUsMessage = new FormattedString
            {
                Spans =
                {
                    GetRegularTextSpan("This feature is not available from your current location. For assistance, please call us at ", "#616365", 14),
                    GetServicePhoneSpan(SERVICE_PHONE_NUMBER),
                    GetRegularTextSpan(".", "#616365", 14)
                }
            };
        }

        /// <summary>
        /// The note shown to owners of variable or balanced-opportunity products, whose contact
        /// changes go through customer service.
        /// </summary>
        public FormattedString GetMessageForVariableOrBOP(bool hasVariableProducts, bool hasBOPProducts)
        {
            // Example: only BOP products gives "Balanced Opportunity products" and both flags name
            // both; with neither flag the BOP text is used.
            var products = hasVariableProducts && hasBOPProducts ? "variable and Balanced Opportunity products"
                           : hasVariableProducts ? "variable products" : "Balanced Opportunity products";
            return new FormattedString
            {
                Spans =
                {
                    GetRegularTextSpan($"Changes to the contact details of {products} can only be made by calling us at ", "#616365", 14),
                    GetServicePhoneSpan(SERVICE_PHONE_NUMBER),
                    GetRegularTextSpan(".", "#616365", 14)
                }
            };
        }

        /// <summary>
        /// The customer's mailing address: the most recently updated one of the addresses sent.
        /// </summary>
        public CustomerAddress GetAddressBySystemCode()
        {
            var addresses = BusinessFacade.Instance.CurrentCustomer?.Addresses;
            if (!addresses.HasValidItem())
            {
                return null;
            }
            // Only AddressUpdateDate decides; among equal dates the service's order wins, since
            // OrderByDescending keeps the original order of ties.
            return addresses.OrderByDescending(a => a.AddressUpdateDate).FirstOrDefault();
        }

        /// <summary>
        /// Sets IsValidEmail from the address format and, for a valid address, asks the
        /// registration service whether it can be used (IsEmailAvailableForRegistration).
        /// </summary>
        public async void ValidateEmailAddress(string email)
        {
            // async void, so exceptions must be caught here; no caller can await them.
            try
            {
                IsValidEmail = IsEmailAddress(email);
                // Cleared before the service call, so a result for an earlier address can't stand
                // while this one is checked.
                IsEmailAvailableForRegistration = false;
                if (!IsValidEmail)
                {
                    return;
                }

                var response = await RegistrationHandler.ValidateEmail(email.Trim());
                // Availability is just the success of the call; a failed or null response counts
                // as unavailable.
                IsEmailAvailableForRegistration = response != null && response.IsSuccess;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// An address of the form the app takes (name@domain.tld); blank is not one.
        /// </summary>
        protected static bool IsEmailAddress(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && System.Text.RegularExpressions.Regex.IsMatch(email.Trim(), @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
        }

        /// <summary>
        /// The error of an e-mail address to register with, blank when it is valid and free; the
        /// registration service is asked again when the field's own check has not passed.
        /// </summary>
        protected async Task<string> GetRegistrationEmailError(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return "Please enter your Email Address";
            }

            // Recomputed here rather than trusted from the field's own check.
            IsValidEmail = IsEmailAddress(email);
            if (!IsValidEmail)
            {
                return "Please enter a valid Email Address";
            }

            // A true result from ValidateEmailAddress is reused without asking the service again.
            if (!IsEmailAvailableForRegistration)
            {
                var response = await RegistrationHandler.ValidateEmail(email.Trim());
                IsEmailAvailableForRegistration = response != null && response.IsSuccess;
            }
            // A false answer from the service and a failed call give the same message.
            return IsEmailAvailableForRegistration ? string.Empty : "This Email Address is already registered or can't be used";
        }

        /// <summary>
        /// The error of a mobile number to register with, blank when it is valid; the field's own
        /// ten-digit check (IsValidMobile, set by the field) decides validity.
        /// </summary>
        protected string GetRegistrationMobileError(string mobile)
        {
            // Example: a blank field gives the enter message; a typed number with IsValidMobile
            // false gives the valid-number message.
            return string.IsNullOrWhiteSpace(mobile) ? "Please enter your Mobile Number" : IsValidMobile ? string.Empty : "Please enter a valid Mobile Number";
        }

        /// <summary>
        /// The message for a failed registration check: the markers the registration service
        /// answers with ("bop", "already registered", "no active policies found"), else its error.
        /// </summary>
        protected string GetRegistrationErrorMessage(string errorMessage)
        {
            // The markers must match exactly, case included. Anything else is shown as sent, and
            // null or blank gets the generic text.
            return errorMessage switch
            {
                "bop" => $"Policies of the Balanced Opportunity product can't be registered online. For assistance, please call us at {SERVICE_PHONE_NUMBER}.",
                "already registered" => "You are already registered. Please login with your username and password, or use Forgot Username / Forgot Password.",
                "no active policies found" => $"We could not find an active policy for you. For assistance, please call us at {SERVICE_PHONE_NUMBER}.",
                _ => string.IsNullOrWhiteSpace(errorMessage) ? GENERIC_ERROR_MESSAGE : errorMessage
            };
        }
        #endregion Text Helpers

        #region Preferences Methods
        /// <summary>
        /// Saves the notification switches without waiting for the answer.
        /// </summary>
        public void UpdateNotificationSettings()
        {
            if (PreferencesList == null)
            {
                return;
            }
            // Not awaited, so the result and any failure of the save are not seen here. ToList
            // hands over a new list, so later switch changes don't alter what this call sends.
            CustomerManagerHandler.UpdateNotificationSettings(PreferencesList.ToList());
        }
        #endregion Preferences Methods

        #region Commands

        #region Header & Footer
        private ICommand leftNavigationCommand;
        /// <summary>
        /// Calls through the virtual method, so a page's override runs for the header button.
        /// </summary>
        public ICommand LeftNavigationCommand => leftNavigationCommand ??= new Command(async () => await ExecuteLeftNavigationCommand());

        /// <summary>
        /// The header's left button goes back one page; multi-step pages override it to go back
        /// one step.
        /// </summary>
        protected virtual Task ExecuteLeftNavigationCommand() => NavigateBackWhenIdle();

        /// <summary>
        /// Goes back one page unless a navigation or request is under way; the back and cancel
        /// buttons of the pages share it.
        /// </summary>
        protected async Task NavigateBackWhenIdle()
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            // NavigateBack may return null; only a real task is awaited.
            var task = Navigator.NavigateBack();
            if (task != null)
            {
                await task;
            }
        }

        private ICommand footerNavigationCommand;
        /// <summary>
        /// Footer tabs: "HOME", "PAYMENTS" or "INBOX".
        /// </summary>
        public ICommand FooterNavigationCommand => footerNavigationCommand ??= new Command<object>(async (tab) =>
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            // Upper-cased first, so the match ignores case; null or any unknown tab goes home.
            // Example: "Inbox" opens InboxView.
            var page = (tab?.ToString() ?? string.Empty).ToUpper() switch
            {
                "PAYMENTS" => PageName.PaymentsView,
                "INBOX" => PageName.InboxView,
                _ => PageName.HomeView
            };
            await Navigator.NavigateTo(page);
        });
        #endregion Header & Footer

        #region App Menu
        private ICommand switchAccountCommand;
        public ICommand SwitchAccountCommand => switchAccountCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            // The choose-account page does the loading; nothing is cleared here.
            AnalyticsService.LogEventsToGoogleAnalytics("Switch Account", "App Menu", "App Menu - Switch Account");
            await Navigator.NavigateTo(PageName.ChooseAccountView);
        });
        #endregion App Menu

        #region Popups
        private ICommand closeAlertPopupCommand;
        /// <summary>
        /// A Command&lt;object&gt;, so a view can pass a parameter; it is ignored.
        /// </summary>
        public ICommand CloseAlertPopupCommand => closeAlertPopupCommand ??= new Command<object>((_) => ExecuteCloseAlertPopupCommand());

        private ICommand closeTextPopupCommmand;
        /// <summary>
        /// Only hides the text popup; AlertMessage keeps its text.
        /// </summary>
        public ICommand CloseTextPopupCommmand => closeTextPopupCommmand ??= new Command(() => IsTextPopupVisible = false);

        private ICommand displayTextPopupCommmand;
        public ICommand DisplayTextPopupCommmand => displayTextPopupCommmand ??= new Command<object>(async (parameter) => await ExecuteDisplayTextPopupCommand(parameter));

        private ICommand closeErrorPopupCommand;
        /// <summary>
        /// The method group is bound on first access, and because the method is virtual, a page's
        /// override still runs through it.
        /// </summary>
        public ICommand CloseErrorPopupCommand => closeErrorPopupCommand ??= new Command(ExecuteCloseErrorPopupCommand);

        private ICommand warningPopupContinueCommand;
        public ICommand WarningPopupContinueCommand => warningPopupContinueCommand ??= new Command(ExecuteWarningPopupContinueCommand);

        private ICommand warningPopupCancelCommand;
        public ICommand WarningPopupCancelCommand => warningPopupCancelCommand ??= new Command(ExecuteWarningPopupCancelCommand);

        private ICommand closeSetupDeviceBiometricsPopupCommand;
        /// <summary>
        /// "SETTINGS" opens the device settings; any other parameter only closes the popup.
        /// </summary>
        public ICommand CloseSetupDeviceBiometricsPopupCommand => closeSetupDeviceBiometricsPopupCommand ??= new Command<object>((parameter) =>
        {
            // Hidden first, whichever button was tapped.
            IsSetupDeviceBiometricsPopupVisible = false;
            // Only the exact text SETTINGS opens the device settings.
            if (parameter?.ToString() == "SETTINGS")
            {
                AppInfo.Current.ShowSettingsUI();
            }
        });
        #endregion Popups

        #region Agent & TPA
        private ICommand agentPhoneCommand;
        /// <summary>
        /// Calls the servicing agent, or the TPA with "TPA".
        /// </summary>
        public ICommand AgentPhoneCommand => agentPhoneCommand ??= new Command<object>((parameter) =>
        {
            // "TPA" takes the current TPA entry's number, anything else the servicing agent's; a
            // blank number makes no call.
            var phone = parameter?.ToString() == "TPA" ? currentTPAAgent?.TpaPhoneNumber : ServicingAgentPhone;
            if (!string.IsNullOrWhiteSpace(phone))
            {
                Helpers.MakePhoneCall(phone.TrimSpecialCharacters());
            }
        });

        private ICommand agentEmailCommand;
        public ICommand AgentEmailCommand => agentEmailCommand ??= new Command<object>((parameter) =>
        {
            var email = parameter?.ToString() == "TPA" ? currentTPAAgent?.TpaEmail : ServicingAgentEmail;
            // Delegates to EmailClientCommand, which ignores a blank address.
            EmailClientCommand.Execute(email);
        });

        private ICommand agentShareCommand;
        /// <summary>
        /// Shares the agent's (or with "TPA" the TPA's) contact details as text.
        /// </summary>
        public ICommand AgentShareCommand => agentShareCommand ??= new Command<object>(async (parameter) =>
        {
            try
            {
                var isTPA = parameter?.ToString() == "TPA";
                // Example: an agent with a name and phone but no email shares two lines; blank
                // entries are dropped before the lines are joined.
                var lines = isTPA ? new[] { currentTPAAgent?.TpaName, currentTPAAgent?.TpaPhoneNumber, currentTPAAgent?.TpaEmail }
                                  : new[] { ServicingAgentName, ServicingAgentPhone, ServicingAgentEmail };
                await Share.Default.RequestAsync(new ShareTextRequest
                {
                    Title = isTPA ? "TPA Contact" : "Agent Contact",
                    Text = string.Join(Environment.NewLine, lines.Where(l => !string.IsNullOrWhiteSpace(l)))
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        });

        private ICommand tpaWebsiteCommand;
        public ICommand TPAWebsiteCommand => tpaWebsiteCommand ??= new Command(async () =>
        {
            try
            {
                var url = currentTPAAgent?.TpaUrl;
                if (string.IsNullOrWhiteSpace(url))
                {
                    return;
                }
                await Browser.Default.OpenAsync(url.StartsWith("http") ? url : "https://" + url);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        });
        #endregion Agent & TPA

        #region Policy
        private ICommand policyCardCommand;
        public ICommand PolicyCardCommand => policyCardCommand ??= new Command<object>(async (policyNumber) => await ExecutePolicyCardCommand(policyNumber));
        #endregion Policy

        #region Shared
        private ICommand privacyPolicyCommand;
        public ICommand PrivacyPolicyCommand => privacyPolicyCommand ??= new Command(async () =>
        {
            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Privacy Policy", "Privacy Policy", "Privacy Policy");
                await Browser.Default.OpenAsync(PRIVACY_POLICY_URL);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        });

        private ICommand phoneDiallerCommand;
        public ICommand PhoneDiallerCommand => phoneDiallerCommand ??= new Command<object>((phone) =>
        {
            var number = phone?.ToString();
            // Without a number, the service number is dialled with its dashes removed; a given
            // number is stripped of special characters first.
            Helpers.MakePhoneCall(string.IsNullOrWhiteSpace(number) ? SERVICE_PHONE_NUMBER.Replace("-", string.Empty) : number.TrimSpecialCharacters());
        });

        private ICommand emailClientCommand;
        /// <summary>
        /// Opens the e-mail client addressed to the parameter.
        /// </summary>
        public ICommand EmailClientCommand => emailClientCommand ??= new Command<object>(async (address) =>
        {
            try
            {
                var to = address?.ToString();
                if (string.IsNullOrWhiteSpace(to))
                {
                    return;
                }
                // Addressed to one trimmed recipient; a blank parameter has already returned.
                await Email.Default.ComposeAsync(new EmailMessage { To = new List<string> { to.Trim() } });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        });
        #endregion Shared

        #endregion Commands
    }
}
