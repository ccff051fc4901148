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
    /// The first-login setup: get started, consent to business and terms, fingerprint login, paperless.
    /// </summary>
    public class WelcomeSetupViewModel : BaseViewModel
    {
        #region Private Members
        private string acceptConsentImage;
        private string acceptStateConsentImage;
        private string acceptTermsImage;
        private FormattedString consentToBusinessMessage;
        private bool isAgreeButtonEnabled;
        private bool isConsentToBusinessViewVisible;
        private bool isGetStartedStepVisible;
        private bool isGoPaperlessStepVisible;
        private bool isMainConsent;
        private bool isSetupBioMetricsStepVisible;
        private bool isWebViewPopupVisible;
        private string state;
        private FormattedString stateConsentToBusinessMessage;
        private FormattedString termsAndConditionMessage;
        private string webViewPopupUrl;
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
        public bool IsMainConsent { get => isMainConsent; set { isMainConsent = value; OnPropertyChanged(nameof(IsMainConsent)); } }
        public bool IsSetupBioMetricsStepVisible { get => isSetupBioMetricsStepVisible; set { isSetupBioMetricsStepVisible = value; OnPropertyChanged(nameof(IsSetupBioMetricsStepVisible)); } }
        public bool IsWebViewPopupVisible { get => isWebViewPopupVisible; set { isWebViewPopupVisible = value; OnPropertyChanged(nameof(IsWebViewPopupVisible)); } }
        public string State { get => state; set { state = value; OnPropertyChanged(nameof(State)); } }
        public FormattedString StateConsentToBusinessMessage { get => stateConsentToBusinessMessage; set { stateConsentToBusinessMessage = value; OnPropertyChanged(nameof(StateConsentToBusinessMessage)); } }
        public FormattedString TermsAndConditionMessage { get => termsAndConditionMessage; set { termsAndConditionMessage = value; OnPropertyChanged(nameof(TermsAndConditionMessage)); } }
        public string WebViewPopupUrl { get => webViewPopupUrl; set { webViewPopupUrl = value; OnPropertyChanged(nameof(WebViewPopupUrl)); } }
        #endregion Properties

        #region Overridable Methods
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.WelcomeSetupView;
        }
        #endregion Overridable Methods

        #region Commands
        private ICommand acceptConsentCommand;
        public ICommand AcceptConsentCommand => acceptConsentCommand ??= new Command<object>(async (parameter) => await ExecuteAcceptConsentCommand(parameter));

        private ICommand acceptStateConsentCommand;
        public ICommand AcceptStateConsentCommand => acceptStateConsentCommand ??= new Command<object>(async (parameter) => await ExecuteAcceptStateConsentCommand(parameter));

        private ICommand acceptTermsCommand;
        public ICommand AcceptTermsCommand => acceptTermsCommand ??= new Command<object>(async (parameter) => await ExecuteAcceptTermsCommand(parameter));

        private ICommand agreeCommand;
        public ICommand AgreeCommand => agreeCommand ??= new Command<object>(async (parameter) => await ExecuteAgreeCommand(parameter));

        private ICommand closeWebViewPopupCommand;
        public ICommand CloseWebViewPopupCommand => closeWebViewPopupCommand ??= new Command<object>(async (parameter) => await ExecuteCloseWebViewPopupCommand(parameter));

        private ICommand declineConsentCommand;
        public ICommand DeclineConsentCommand => declineConsentCommand ??= new Command<object>(async (parameter) => await ExecuteDeclineConsentCommand(parameter));

        private ICommand getStartedCommand;
        public ICommand GetStartedCommand => getStartedCommand ??= new Command<object>(async (parameter) => await ExecuteGetStartedCommand(parameter));

        private ICommand preferenceCommand;
        public ICommand PreferenceCommand => preferenceCommand ??= new Command<object>(async (parameter) => await ExecutePreferenceCommand(parameter));

        private ICommand readConsentToBusinessCommand;
        public ICommand ReadConsentToBusinessCommand => readConsentToBusinessCommand ??= new Command<object>(async (parameter) => await ExecuteReadConsentToBusinessCommand(parameter));

        private ICommand readStateAddendumCommand;
        public ICommand ReadStateAddendumCommand => readStateAddendumCommand ??= new Command<object>(async (parameter) => await ExecuteReadStateAddendumCommand(parameter));

        private ICommand readTermsAndConditionsCommand;
        public ICommand ReadTermsAndConditionsCommand => readTermsAndConditionsCommand ??= new Command<object>(async (parameter) => await ExecuteReadTermsAndConditionsCommand(parameter));

        private ICommand step2ContinueCommand;
        public ICommand Step2ContinueCommand => step2ContinueCommand ??= new Command<object>(async (parameter) => await ExecuteStep2ContinueCommand(parameter));

        private ICommand step5FinishCommand;
        public ICommand Step5FinishCommand => step5FinishCommand ??= new Command<object>(async (parameter) => await ExecuteStep5FinishCommand(parameter));

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteAcceptConsentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteAcceptStateConsentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteAcceptTermsCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteAgreeCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteCloseWebViewPopupCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteDeclineConsentCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteGetStartedCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecutePreferenceCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteReadConsentToBusinessCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteReadStateAddendumCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteReadTermsAndConditionsCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteStep2ContinueCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Part of the screen's job (job 4 of PLAN.md), filled when that job is done.
        /// </summary>
        private Task ExecuteStep5FinishCommand(object parameter)
        {
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
