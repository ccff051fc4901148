/*
 * Registers the app's views, view models, business managers, repositories, utility services and
 * platform services in the dependency-injection container of a MAUI app. RegisterDependencies
 * chains six group methods, and each one adds entries to the shared builder.Services collection
 * and returns the same builder. Nothing is constructed here: the container creates each instance
 * only when it is first resolved, after the app is built, so these calls must run on the builder
 * before Build. Every entry is a singleton except WebServiceHandler, which is transient.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using PelveTra.Business;
using PelveTra.Controls;
using PelveTra.DataAccess;
using PelveTra.Models;
using PelveTra.Platform;
using PelveTra.Utilities;
using PelveTra.Views;
using PelveTra.ViewModels;

namespace PelveTra.Framework
{
    /// <summary>
    /// Static, so its methods can be extension methods on MauiAppBuilder; with no access modifier
    /// the class itself is internal.
    /// </summary>
    static class DependencyHelper
    {
        /// <summary>
        /// Single entry point for the startup code; calling only some of the group methods would
        /// leave their types unresolvable at run time.
        /// </summary>
        internal static MauiAppBuilder RegisterDependencies(this MauiAppBuilder builder)
        {
            // The order of this chain does not matter for constructor dependencies, because the
            // container resolves them when an object is requested, not when it is registered.
            builder.RegisterViews()
                .RegisterViewModels()
                .RegisterBLManagers()
                .RegisterRepositories()
                .RegisterUtilities()
                .RegisterPlatformDependencies();

            return builder;
        }

        /// <summary>
        /// Each page is registered under its concrete type, so it is resolved by class rather than
        /// through an interface.
        /// </summary>
        public static MauiAppBuilder RegisterViews(this MauiAppBuilder builder)
        {
            // As singletons, a page is built once and the same instance is reused on every later
            // resolve, so its state stays in place between visits.
            builder.Services.AddSingleton<BaseView>();
            builder.Services.AddSingleton<AppUpgradeView>();
            builder.Services.AddSingleton<AutoPaymentView>();
            builder.Services.AddSingleton<ChangeAllocationsView>();
            builder.Services.AddSingleton<ChangeBeneficiariesView>();
            builder.Services.AddSingleton<ChooseAccountView>();
            builder.Services.AddSingleton<ContactCollectionView>();
            builder.Services.AddSingleton<ContactUsView>();
            builder.Services.AddSingleton<FirstTimeLandingView>();
            builder.Services.AddSingleton<ForgotPasswordView>();
            builder.Services.AddSingleton<ForgotUsernameView>();
            builder.Services.AddSingleton<HomeView>();
            builder.Services.AddSingleton<InboxNotificationView>();
            builder.Services.AddSingleton<InboxView>();
            builder.Services.AddSingleton<LaunchScreenView>();
            builder.Services.AddSingleton<LoginSettingsView>();
            builder.Services.AddSingleton<LoginView>();
            builder.Services.AddSingleton<NewBusinessPolicyListView>();
            builder.Services.AddSingleton<NewBusinessPolicyStatusView>();
            builder.Services.AddSingleton<PaymentConfirmationView>();
            builder.Services.AddSingleton<PaymentSuccessView>();
            builder.Services.AddSingleton<PaymentsView>();
            builder.Services.AddSingleton<PolicyDetailsView>();
            builder.Services.AddSingleton<PreferencesView>();
            builder.Services.AddSingleton<ProcessPaymentView>();
            builder.Services.AddSingleton<ProductContentView>();
            builder.Services.AddSingleton<RegisterUserView>();
            builder.Services.AddSingleton<RegistrationContactsView>();
            builder.Services.AddSingleton<RegistrationStep2View>();
            builder.Services.AddSingleton<RegistrationView>();
            builder.Services.AddSingleton<RequestFundsView>();
            builder.Services.AddSingleton<ResetPasswordView>();
            builder.Services.AddSingleton<SendEmailView>();
            builder.Services.AddSingleton<ShowPdfView>();
            builder.Services.AddSingleton<UpdateContactsView>();
            builder.Services.AddSingleton<WebFormsView>();
            builder.Services.AddSingleton<WelcomeSetupView>();

            return builder;
        }

        /// <summary>
        /// View models use the same concrete-type singleton pattern as the views, one per page plus
        /// the two base view models.
        /// </summary>
        public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder builder)
        {
            // A page that takes its view model in its constructor gets the same shared view model
            // instance every time.
            builder.Services.AddSingleton<BaseViewModel>();
            builder.Services.AddSingleton<UserAccountBaseViewModel>();
            builder.Services.AddSingleton<AppUpgradeViewModel>();
            builder.Services.AddSingleton<AutoPaymentViewModel>();
            builder.Services.AddSingleton<ChangeAllocationsViewModel>();
            builder.Services.AddSingleton<ChangeBeneficiariesViewModel>();
            builder.Services.AddSingleton<ChooseAccountViewModel>();
            builder.Services.AddSingleton<ContactCollectionViewModel>();
            builder.Services.AddSingleton<ContactUsViewModel>();
            builder.Services.AddSingleton<FirstTimeLandingViewModel>();
            builder.Services.AddSingleton<ForgotPasswordViewModel>();
            builder.Services.AddSingleton<ForgotUsernameViewModel>();
            builder.Services.AddSingleton<HomeViewModel>();
            builder.Services.AddSingleton<InboxNotificationViewModel>();
            builder.Services.AddSingleton<InboxViewModel>();
            builder.Services.AddSingleton<LaunchScreenViewModel>();
            builder.Services.AddSingleton<LoginSettingsViewModel>();
            builder.Services.AddSingleton<LoginViewModel>();
            builder.Services.AddSingleton<NewBusinessPolicyListViewModel>();
            builder.Services.AddSingleton<NewBusinessPolicyStatusViewModel>();
            builder.Services.AddSingleton<PaymentConfirmationViewModel>();
            builder.Services.AddSingleton<PaymentSuccessViewModel>();
            builder.Services.AddSingleton<PaymentsViewModel>();
            builder.Services.AddSingleton<PolicyDetailsViewModel>();
            builder.Services.AddSingleton<PreferencesViewModel>();
            builder.Services.AddSingleton<ProcessPaymentViewModel>();
            builder.Services.AddSingleton<ProductContentViewModel>();
            builder.Services.AddSingleton<RegisterUserViewModel>();
            builder.Services.AddSingleton<RegistrationContactsViewModel>();
            builder.Services.AddSingleton<RegistrationStep2ViewModel>();
            builder.Services.AddSingleton<RegistrationViewModel>();
            builder.Services.AddSingleton<RequestFundsViewModel>();
            builder.Services.AddSingleton<ResetPasswordViewModel>();
            builder.Services.AddSingleton<SendEmailViewModel>();
            builder.Services.AddSingleton<ShowPdfViewModel>();
            builder.Services.AddSingleton<UpdateContactsViewModel>();
            builder.Services.AddSingleton<WebFormsViewModel>();
            builder.Services.AddSingleton<WelcomeSetupViewModel>();

            return builder;
        }

        /// <summary>
        /// Manager interfaces are mapped to their implementations here, so consumers depend only on
        /// the interface.
        /// </summary>
        public static MauiAppBuilder RegisterBLManagers(this MauiAppBuilder builder)
        {
            // If an interface were registered twice, a single resolve would return the last
            // registration, so each interface should appear only once.
            builder.Services.AddSingleton<IBaseManager, BaseManager>();
            builder.Services.AddSingleton<IAuthenticationManager, AuthenticationManager>();
            // AuthenticationManager is registered a second time under another interface. The
            // container treats these as two separate singleton registrations, so it builds one
            // instance for IAuthenticationManager and a different one for IInactivityHandler, and
            // fields set through one are not visible through the other.
            builder.Services.AddSingleton<IInactivityHandler, AuthenticationManager>();
            builder.Services.AddSingleton<IConfigurationManager, ConfigurationManager>();
            builder.Services.AddSingleton<ICredentialsManager, CredentialsManager>();
            builder.Services.AddSingleton<ICustomerManager, CustomerManager>();
            builder.Services.AddSingleton<IFundAllocationsManager, FundAllocationsManager>();
            builder.Services.AddSingleton<IInboxManager, InboxManager>();
            builder.Services.AddSingleton<IPaymentManager, PaymentManager>();
            builder.Services.AddSingleton<IPolicyManager, PolicyManager>();
            builder.Services.AddSingleton<IRegistrationManager, RegistrationManager>();
            builder.Services.AddSingleton<IUserActivityDataManager, UserActivityDataManager>();

            return builder;
        }

        /// <summary>
        /// Registers the data-access layer that the managers above receive through their
        /// constructors.
        /// </summary>
        public static MauiAppBuilder RegisterRepositories(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<IConfigurationRepository, ConfigurationRepository>();
            builder.Services.AddSingleton<ICustomerLoginRepository, CustomerLoginRepository>();
            builder.Services.AddSingleton<IInboxRepository, InboxRepository>();
            builder.Services.AddSingleton<INBPolicyInfoRepository, NBPolicyInfoRepository>();
            builder.Services.AddSingleton<IPolicyDocumentsInfoRepository, PolicyDocumentsInfoRepository>();
            // Each closed generic type, such as BaseRepository<DismissedReturnedPaymentInfo>,
            // counts as its own service, so each entity type gets its own repository singleton.
            builder.Services.AddSingleton<IBaseRepository<DismissedReturnedPaymentInfo>, BaseRepository<DismissedReturnedPaymentInfo>>();
            builder.Services.AddSingleton<IBaseRepository<UserActivityData>, BaseRepository<UserActivityData>>();
            builder.Services.AddSingleton<IBaseRepository<UserActivityEvent>, BaseRepository<UserActivityEvent>>();

            return builder;
        }

        /// <summary>
        /// Registers cross-cutting services; the lifetime chosen here decides whether callers share
        /// one instance.
        /// </summary>
        public static MauiAppBuilder RegisterUtilities(this MauiAppBuilder builder)
        {
            // Singleton, so the one instance is shared by every consumer for the life of the
            // container.
            builder.Services.AddSingleton<IAesEncryptionService, AesEncryptionService>();
            builder.Services.AddSingleton<IAppLogService, AppLogService>();
            builder.Services.AddSingleton<IAppTimerService, AppTimerService>();
            builder.Services.AddSingleton<IAppPermissionService, AppPermissionService>();
            builder.Services.AddSingleton<INavigationService, NavigationService>();
            builder.Services.AddSingleton<IPageLocator, PageLocator>();
            builder.Services.AddSingleton<ISecureStorageService, SecureStorageService>();
            // Transient, so each resolve builds a new handler. A singleton that takes it in its
            // constructor still keeps the single instance it got on first resolve for as long as
            // the container lives.
            builder.Services.AddTransient<IWebServiceHandler, WebServiceHandler>();

            return builder;
        }


        /// <summary>
        /// These implementations are expected to come from the platform-specific build of
        /// PelveTra.Platform, so each target platform must supply both types.
        /// </summary>
        public static MauiAppBuilder RegisterPlatformDependencies(this MauiAppBuilder builder)
        {
            // The same code registers both types on every platform, so a platform build that lacks
            // either class will not compile.
            builder.Services.AddSingleton<IGoogleAnalytics, GoogleAnalytics>();
            builder.Services.AddSingleton<IPlatformUtilities, PlatformUtilities>();
            return builder;
        }
    }
}
