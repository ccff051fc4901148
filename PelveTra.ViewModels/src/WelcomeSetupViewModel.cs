/*
 * Walks a new user through the first-login steps by switching one visibility flag per step: get
 * started, the consent view, fingerprint setup, paperless, and finish. The consent view has a main
 * part (consent and terms) and, when a state addendum exists, a second part for it. Init loads the
 * consent, terms and addendum texts once; the same strings feed both the short messages and the
 * full-text popup. The three checkbox commands flip private flags and call UpdateAgreeButton,
 * which uses IsMainConsent to decide which flags Agree needs. AgreeCommand saves the agreement,
 * then moves to fingerprint or paperless, and FinishSetup records completion and opens the
 * account.
 */
using System;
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
    /// The first-login setup: get started, consent to business and terms (and the state addendum
    /// where the customer's state has one), fingerprint login, paperless; then the account's
    /// landing page. Declining the consent logs out.
    /// </summary>
    public class WelcomeSetupViewModel : BaseViewModel
    {
        #region Constants
        /// <summary>
        /// Image names that the checkbox commands switch between.
        /// </summary>
        private const string CHECKBOX_CHECKED = "checkbox_checked.png";
        private const string CHECKBOX_UNCHECKED = "checkbox_unchecked.png";
        #endregion Constants

        #region Private Members
        private string acceptConsentImage = CHECKBOX_UNCHECKED;
        private string acceptStateConsentImage = CHECKBOX_UNCHECKED;
        private string acceptTermsImage = CHECKBOX_UNCHECKED;
        private FormattedString consentToBusinessMessage;
        private bool isAgreeButtonEnabled;
        private bool isConsentToBusinessViewVisible;
        private bool isGetStartedStepVisible;
        private bool isGoPaperlessStepVisible;
        /// <summary>
        /// The consent view opens on its main part; GetStartedCommand also resets it to the main
        /// part.
        /// </summary>
        private bool isMainConsent = true;
        private bool isSetupBioMetricsStepVisible;
        private bool isWebViewPopupVisible;
        /// <summary>
        /// The trimmed state from the customer's address, sent along with the consent update.
        /// </summary>
        private string state;
        private FormattedString stateConsentToBusinessMessage;
        private FormattedString termsAndConditionMessage;
        private WebViewSource webViewPopupUrl;
        private bool isConsentAccepted;
        private bool isTermsAccepted;
        private bool isStateConsentAccepted;
        /// <summary>
        /// Kept as plain strings so the read commands can show the full text in the popup.
        /// </summary>
        private string consentToBusinessText;
        private string termsAndConditionsText;
        /// <summary>
        /// Stays null unless the customer's flag is Y and the master configuration has an entry for
        /// the state; HasStateAddendum reads it.
        /// </summary>
        private string stateAddendumText;
        #endregion Private Members

        #region Properties
        public string AcceptConsentImage { get => acceptConsentImage; set { acceptConsentImage = value; OnPropertyChanged(nameof(AcceptConsentImage)); } }
        public string AcceptStateConsentImage { get => acceptStateConsentImage; set { acceptStateConsentImage = value; OnPropertyChanged(nameof(AcceptStateConsentImage)); } }
        public string AcceptTermsImage { get => acceptTermsImage; set { acceptTermsImage = value; OnPropertyChanged(nameof(AcceptTermsImage)); } }
        public FormattedString ConsentToBusinessMessage { get => consentToBusinessMessage; set { consentToBusinessMessage = value; OnPropertyChanged(nameof(ConsentToBusinessMessage)); } }
        public bool IsAgreeButtonEnabled { get => isAgreeButtonEnabled; set { isAgreeButtonEnabled = value; OnPropertyChanged(nameof(IsAgreeButtonEnabled)); } }
        public bool IsConsentToBusinessViewVisible { get => isConsentToBusinessViewVisible; set { isConsentToBusinessViewVisible = value; OnPropertyChanged(nameof(IsConsentToBusinessViewVisible)); } }
        public bool IsGetStartedStepVisible { get => isGetStartedStepVisible; set { isGetStartedStepVisible = value; OnPropertyChanged(nameof(IsGetStartedStepVisible)); } }
        public bool IsGoPaperlessStepVisible { get => isGoPaperlessStepVisible; set { isGoPaperlessStepVisible = value; OnPropertyChanged(nameof(IsGoPaperlessStepVisible)); } }
        /// <summary>
        /// True on the consent and terms part of the consent step, false on the state addendum.
        /// </summary>
        public bool IsMainConsent { get => isMainConsent; set { isMainConsent = value; OnPropertyChanged(nameof(IsMainConsent)); } }
        public bool IsSetupBioMetricsStepVisible { get => isSetupBioMetricsStepVisible; set { isSetupBioMetricsStepVisible = value; OnPropertyChanged(nameof(IsSetupBioMetricsStepVisible)); } }
        public bool IsWebViewPopupVisible { get => isWebViewPopupVisible; set { isWebViewPopupVisible = value; OnPropertyChanged(nameof(IsWebViewPopupVisible)); } }
        public string State { get => state; set { state = value; OnPropertyChanged(nameof(State)); } }
        public FormattedString StateConsentToBusinessMessage { get => stateConsentToBusinessMessage; set { stateConsentToBusinessMessage = value; OnPropertyChanged(nameof(StateConsentToBusinessMessage)); } }
        public FormattedString TermsAndConditionMessage { get => termsAndConditionMessage; set { termsAndConditionMessage = value; OnPropertyChanged(nameof(TermsAndConditionMessage)); } }
        /// <summary>
        /// The full text read in the web view popup.
        /// </summary>
        public WebViewSource WebViewPopupUrl { get => webViewPopupUrl; set { webViewPopupUrl = value; OnPropertyChanged(nameof(WebViewPopupUrl)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Reads the consent, terms and state addendum texts from the configuration and the
        /// biometric settings of the device.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                // The first step is shown before the awaits, so it does not wait for the
                // configuration to load.
                IsGetStartedStepVisible = true;

                var mobileConfiguration = await ConfigurationHandler.GetCustomerAppMobileConfiguration();
                // A missing configuration leaves empty texts rather than null, so the messages and
                // the popup still get a string.
                consentToBusinessText = mobileConfiguration?.BusinessAndTermsInfo?.ConsentToDoBusinessText ?? string.Empty;
                termsAndConditionsText = mobileConfiguration?.BusinessAndTermsInfo?.TermsAndConditionsText ?? string.Empty;
                ConsentToBusinessMessage = GetMessage(consentToBusinessText);
                TermsAndConditionMessage = GetMessage(termsAndConditionsText);

                var customer = BusinessFacade.Instance.CurrentCustomer;
                State = customer?.AddressState?.Trim();
                // The flag is trimmed and upper-cased before comparing, so " y " counts. A blank
                // state skips the addendum altogether.
                if (customer?.ShowStateConsentToDoBusinessFlag?.Trim().ToUpper() == "Y" && !string.IsNullOrWhiteSpace(State))
                {
                    var masterConfiguration = await ConfigurationHandler.GetCustomerAppMasterConfiguration();
                    // Both codes are trimmed and upper-cased, so a stored " ab " matches State
                    // "AB". With no match, the text is null and the consent step ends after its
                    // main part.
                    stateAddendumText = masterConfiguration?.StateAddentumDetails?.AddentumInfo?
                        .FirstOrDefault(item => item.StateCode?.Trim().ToUpper() == State.ToUpper())?.StateAddentum;
                    StateConsentToBusinessMessage = GetMessage(stateAddendumText);
                }

                await FillBioMetricsAuthenticationSettings();
            }
            catch (Exception ex)
            {
                // A failure is logged; the get-started step is already visible, and texts not yet
                // loaded stay empty.
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.WelcomeSetupView;
            AnalyticsService.LogScreenToGoogleAnalytics("Welcome Setup");
        }
        #endregion Overridable Methods

        #region Setup Methods
        private FormattedString GetMessage(string text)
        {
            // Builds one span with a fixed colour and size; null text becomes empty.
            return new FormattedString { Spans = { GetRegularTextSpan(text ?? string.Empty, "#616365", 14) } };
        }

        /// <summary>
        /// Checked by AgreeCommand to decide whether the state part follows the main part.
        /// </summary>
        private bool HasStateAddendum => !string.IsNullOrWhiteSpace(stateAddendumText);

        private void UpdateAgreeButton()
        {
            // The main part needs both consent and terms checked; the state part needs only its
            // own box. For example, consent checked without terms leaves the button disabled.
            IsAgreeButtonEnabled = IsMainConsent ? isConsentAccepted && isTermsAccepted : isStateConsentAccepted;
        }

        private void ShowWebViewPopup(string text)
        {
            // The text is placed in the popup as HTML markup, not loaded from an address.
            WebViewPopupUrl = new HtmlWebViewSource { Html = text ?? string.Empty };
            IsWebViewPopupVisible = true;
        }

        /// <summary>
        /// Paperless is set up for individual customers (the only ones it applies to); the others
        /// finish here.
        /// </summary>
        private async Task ShowGoPaperlessStep()
        {
            IsSetupBioMetricsStepVisible = false;
            // Anything but an explicit true, including a missing customer, skips paperless and
            // finishes.
            if (BusinessFacade.Instance.CurrentCustomer?.IsIndividualCustomer != true)
            {
                await FinishSetup();
                return;
            }

            // Paperless is switched on before the step is shown. The step appears even if the
            // update fails, and only a success is logged as an opt-in event.
            var response = await CustomerManagerHandler.UpdatePaperlessPreference(true);
            if (response != null && response.IsSuccess)
            {
                UAEventsLogHandler.LogUAEvent(UAEvents.PaperLessOptIn);
            }
            IsGoPaperlessStepVisible = true;
        }

        /// <summary>
        /// Records the setup as done for this user on this device and opens the account.
        /// </summary>
        private async Task FinishSetup()
        {
            ConfigurationHandler.SaveCustomerLoginDetails(CustomerLoginRepositoryUpdateType.SetupWelcome);
            await NavigateToUserAccountLanding();
        }
        #endregion Setup Methods

        #region Commands
        private ICommand getStartedCommand;
        public ICommand GetStartedCommand => getStartedCommand ??= new Command(() =>
        {
            AnalyticsService.LogEventsToGoogleAnalytics("Get Started", "Welcome Setup", "Welcome - Get Started");
            IsGetStartedStepVisible = false;
            // Returns to the main part and re-evaluates the button against the current checkbox
            // flags.
            IsMainConsent = true;
            UpdateAgreeButton();
            IsConsentToBusinessViewVisible = true;
        });

        private ICommand acceptConsentCommand;
        public ICommand AcceptConsentCommand => acceptConsentCommand ??= new Command(() =>
        {
            // Each tap toggles the flag, so a second tap unchecks the box and may disable Agree
            // again.
            isConsentAccepted = !isConsentAccepted;
            AcceptConsentImage = isConsentAccepted ? CHECKBOX_CHECKED : CHECKBOX_UNCHECKED;
            UpdateAgreeButton();
        });

        private ICommand acceptTermsCommand;
        public ICommand AcceptTermsCommand => acceptTermsCommand ??= new Command(() =>
        {
            isTermsAccepted = !isTermsAccepted;
            AcceptTermsImage = isTermsAccepted ? CHECKBOX_CHECKED : CHECKBOX_UNCHECKED;
            UpdateAgreeButton();
        });

        private ICommand acceptStateConsentCommand;
        public ICommand AcceptStateConsentCommand => acceptStateConsentCommand ??= new Command(() =>
        {
            isStateConsentAccepted = !isStateConsentAccepted;
            AcceptStateConsentImage = isStateConsentAccepted ? CHECKBOX_CHECKED : CHECKBOX_UNCHECKED;
            UpdateAgreeButton();
        });

        private ICommand readConsentToBusinessCommand;
        public ICommand ReadConsentToBusinessCommand => readConsentToBusinessCommand ??= new Command(() => ShowWebViewPopup(consentToBusinessText));

        private ICommand readTermsAndConditionsCommand;
        public ICommand ReadTermsAndConditionsCommand => readTermsAndConditionsCommand ??= new Command(() => ShowWebViewPopup(termsAndConditionsText));

        private ICommand readStateAddendumCommand;
        public ICommand ReadStateAddendumCommand => readStateAddendumCommand ??= new Command(() => ShowWebViewPopup(stateAddendumText));

        private ICommand closeWebViewPopupCommand;
        public ICommand CloseWebViewPopupCommand => closeWebViewPopupCommand ??= new Command(() => IsWebViewPopupVisible = false);

        private ICommand agreeCommand;
        /// <summary>
        /// Agreeing to the consent and terms moves to the state addendum when the state has one;
        /// the last agreement is saved and the fingerprint step follows (where the device has a
        /// sensor).
        /// </summary>
        public ICommand AgreeCommand => agreeCommand ??= new Command(async () =>
        {
            // Ignored unless the current part's boxes are checked and no other step is running.
            if (!IsAgreeButtonEnabled || Navigator.IsBusy)
            {
                return;
            }

            if (IsMainConsent && HasStateAddendum)
            {
                // Moving to the state part needs no server call. The button is re-evaluated
                // because that part depends only on the state box.
                IsMainConsent = false;
                UpdateAgreeButton();
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                // A single update covers the agreements and is sent only at the last part,
                // together with State.
                var response = await CustomerManagerHandler.UpdateConsentAndTermsFlags(State);
                if (response == null || !response.IsSuccess)
                {
                    // On failure, the view stays on the consent step and shows the error.
                    ErrorMessage = response?.ErrorMessage;
                    DisplayError = true;
                    return;
                }

                AnalyticsService.LogEventsToGoogleAnalytics("Agree", "Welcome Setup", "Welcome - Consent Agree");
                IsConsentToBusinessViewVisible = false;
                // Released early so the paperless update and finish, and the later step commands
                // that check IsBusy, are not blocked. The finally block clears it again.
                Navigator.IsBusy = false;
                if (await AuthenticationHandler.IsBiometricScanAvailableInDevice())
                {
                    IsSetupBioMetricsStepVisible = true;
                }
                else
                {
                    await ShowGoPaperlessStep();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        });

        private ICommand declineConsentCommand;
        public ICommand DeclineConsentCommand => declineConsentCommand ??= new Command(() =>
        {
            AnalyticsService.LogEventsToGoogleAnalytics("Decline", "Welcome Setup", "Welcome - Consent Decline");
            // Declining makes no server call; it only logs out.
            Logout();
        });

        private ICommand step2ContinueCommand;
        public ICommand Step2ContinueCommand => step2ContinueCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            // Shows loading while the paperless update, or the finish for other customers, runs.
            IsLoading = true;
            try
            {
                await ShowGoPaperlessStep();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        });

        private ICommand step5FinishCommand;
        public ICommand Step5FinishCommand => step5FinishCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            AnalyticsService.LogEventsToGoogleAnalytics("Finish", "Welcome Setup", "Welcome - Finish");
            // Records completion and opens the landing page.
            await FinishSetup();
        });

        private ICommand preferenceCommand;
        /// <summary>
        /// Finishes the setup and opens the preferences, where paperless can be changed.
        /// </summary>
        public ICommand PreferenceCommand => preferenceCommand ??= new Command(async () =>
        {
            if (Navigator.IsBusy) return;
            // Finishing comes first, so the setup is recorded before the preferences open.
            await FinishSetup();
            await Navigator.NavigateTo(PageName.PreferencesView);
        });
        #endregion Commands
    }
}
