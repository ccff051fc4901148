/*
 * Builds the root navigation page from the launch screen's view model and tracks whether the app
 * is in the foreground. On sleep it records the time. On resume it either clears login data and
 * returns to the root view after 30 minutes away, or looks at the top page's view model to run an
 * upgrade check and biometric checks. Services come from the dependency provider on first use and
 * are cached in static fields. While no authentication token exists, incoming deep links are
 * stored and sent to onboarding pages, unless they contain "Registration".
 */
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;
using PelveTra.Views;

namespace PelveTra;

public partial class App : Application
{
    public static int ScreenWidth;
    public static int ScreenHeight;
    private static Page RootPage;
    private static INavigationService pageNavigator;
    private static IAuthenticationManager authenticationHandler;
    private static IConfigurationManager configurationHandler;

    public static bool IsInForeground { get; set; }

    /// <summary>
    /// Works only after SetMainPage has assigned RootPage.
    /// </summary>
    public static INavigation Navigation => RootPage.Navigation;

    /// <summary>
    /// Each of these three properties resolves its service on first access and returns the cached
    /// instance afterwards.
    /// </summary>
    private static INavigationService Navigator => pageNavigator ?? (pageNavigator = DependencyProvider.Instance.GetInstance<INavigationService>());
    private static IAuthenticationManager AuthenticationHandler => authenticationHandler ?? (authenticationHandler = DependencyProvider.Instance.GetInstance<IAuthenticationManager>());
    private static IConfigurationManager ConfigurationHandler => configurationHandler ?? (configurationHandler = DependencyProvider.Instance.GetInstance<IConfigurationManager>());

    public App()
	{
        AnalyticsService.InitializeGoogleAnalytics();
        InitializeComponent();

        SetMainPage();
	}

	private void SetMainPage()
	{
		IPageLocator pageLocator = DependencyProvider.Instance.GetInstance<IPageLocator>();
		LaunchScreenViewModel launchScreen = DependencyProvider.Instance.GetInstance<LaunchScreenViewModel>();

		RootPage = new NavigationPage(pageLocator.ResolvePage(launchScreen));
		MainPage = RootPage;
	}

    protected override void OnStart()
    {
        IsInForeground = true;
    }

    protected override void OnSleep()
    {
        IsInForeground = false;
        BusinessFacade.Instance.SleepTime = DateTime.Now;
    }

    protected override async void OnResume()
    {
        IsInForeground = true;
        // A sleep of 29.5 minutes goes to the else branch, while 30 minutes or more ends the
        // session and returns to the root view.
        if ((DateTime.Now - BusinessFacade.Instance.SleepTime).TotalMinutes >= 30)
        {
            ConfigurationHandler.ClearLoginData(true, false);
            BusinessFacade.Instance.IsNavigationFromLogout = false;
            await Navigator.NavigateBackToRootView();
        }
        else
        {
            BaseViewModel viewModel = GetCurrentViewModelInstance();
            if (viewModel == null)
            {
                return;
            }
            // CheckForAppUpgrade returns false away from the login screen, so biometrics are
            // checked on every other page. On the login screen they are checked only when the
            // upgrade check returns false.
            if (!await CheckForAppUpgrade(viewModel))
            {
                await CheckBiometricsAuthentication(viewModel);
            }
        }
    }

    private static async Task<bool> CheckForAppUpgrade(BaseViewModel viewModel)
    {
        if (!IsCurrentlyAtLoginScreen(viewModel))
        {
            return false;
        }
        return await viewModel.CheckForAppUpgrade(false);
    }

    private async Task CheckBiometricsAuthentication(BaseViewModel viewModel)
    {
        // On these two pages only the flag is refreshed. It is true when the device has biometrics
        // set up and the stored flag is enabled.
        if (Navigator.CurrentPage == PageName.BiometricsSetting || Navigator.CurrentPage == PageName.ChangePassword)
        {
            bool isDeviceEnrolledInBiometricScan = await AuthenticationHandler.IsBiometricScanSetupInDevice();
            viewModel.IsBiometricsLoginEnabled = isDeviceEnrolledInBiometricScan && AuthenticationHandler.GetBiometricsLoginEnabledFlag();
        }
        else if (IsCurrentlyAtLoginScreen(viewModel))
        {
            await ((LoginViewModel)viewModel).CheckBiometricsAuthentication();
        }
    }

    private static BaseViewModel GetCurrentViewModelInstance()
    {
        IReadOnlyList<Page> pageStack = Navigation.NavigationStack;
        // Takes the top page of the stack. The result is null when that page is not a BaseView or
        // its binding context is not a BaseViewModel.
        return pageStack.HasValidItem(false) ? (pageStack[pageStack.Count - 1] as BaseView)?.BindingContext as BaseViewModel : null;
    }

    private static bool IsCurrentlyAtLoginScreen(BaseViewModel viewModel)
    {
        // This is an exact type match, so a subclass of LoginViewModel would not count. The cast
        // in CheckBiometricsAuthentication relies on this test.
        return viewModel.GetType() == typeof(LoginViewModel);
    }

    public static async Task RespondToDeepLink(string deepLink)
    {
        // The substring test is case-sensitive. For a stored link, a backgrounded app opens the
        // Language page; a foreground app opens CreateAccount unless it is already showing.
        if (BusinessFacade.Instance.AuthenticationToken is null && !deepLink.Contains("Registration"))
        {
            BusinessFacade.Instance.DeepLink = deepLink;

            if (!IsInForeground)
            {
                await Navigator.NavigateTo(PageName.Language);
            }
            else if (Navigator.CurrentPage != PageName.CreateAccount)
            {
                await Navigator.NavigateTo(PageName.CreateAccount);
            }
        }
        else
        {
            await ConfigurationHandler.RespondToDeepLink(deepLink);
        }
    }
}
