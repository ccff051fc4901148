/*
 * Moves the app between screens named by PageName on top of a MAUI navigation stack. NavigateTo is
 * the entry point: it maps the screen to a view type with GetViewType. If no page of that type is
 * on the stack, NavigateToPage and Navigate<T> have the page locator build the page and push it.
 * If one is already there, NavigateTo pops to root or pushes a fresh copy and strips the pages
 * between. NavigateBack, NavigateBackToRootView and ResetRootView pop or prune the stack directly,
 * and each public method sets IsBusy while it runs and logs exceptions instead of throwing them.
 */
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;
using PelveTra.Views;

namespace PelveTra.Framework
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Backing fields for the lazily resolved properties below; each is filled on first access
        /// and kept from then on.
        /// </summary>
        private INavigation navigation;
        private IPageLocator pageLocatorService;
        private IAppLogService logger;

        /// <summary>
        /// Set to true at the start of each public navigation method and cleared in its finally
        /// block; Navigate&lt;T&gt; clears it too, which can happen before NavigateTo has finished
        /// removing pages.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Read by NavigateTo, NavigateBack and ResetRootView to decide what they do; it is
        /// assigned from outside this class.
        /// </summary>
        public PageName CurrentPage { get; set; }

        /// <summary>
        /// Taken from App.Navigation on first access and cached, so a later change to
        /// App.Navigation is not seen here.
        /// </summary>
        public INavigation Navigation => navigation ??= App.Navigation;

        /// <summary>
        /// Resolved from the dependency provider once and reused for every later navigation.
        /// </summary>
        private IPageLocator PageLocatorService => pageLocatorService ??= DependencyProvider.Instance.GetInstance<IPageLocator>();

        public IAppLogService Logger => logger ??= DependencyProvider.Instance.GetInstance<IAppLogService>();

        public async Task NavigateTo(PageName page, params object[] args)
        {
            IsBusy = true;
            try
            {
                // Asking for the screen already recorded as current does nothing; the finally
                // block still clears IsBusy.
                if (page == CurrentPage)
                {
                    return;
                }

                // Task.Delay always completes asynchronously, so the stack lookup below runs as a
                // continuation after a short pause.
                await Task.Delay(5);

                var viewType = GetViewType(page);
                // Matching is by exact runtime type against the view GetViewType maps to, and the
                // first match from the bottom wins.
                var existingPage = Navigation.NavigationStack.FirstOrDefault(item => item.GetType() == viewType);
                // No page of that view type is on the stack, so a new one is built and pushed.
                if (existingPage is null)
                {
                    await NavigateToPage(page, args);
                }
                else
                {
                    var existingPageIndex = Navigation.NavigationStack.ToList().IndexOf(existingPage);
                    // The matching page is the root, so everything above it is popped instead of
                    // pushing a new page, and the args are not passed to it.
                    if (existingPageIndex == 0)
                    {
                        await NavigateBackToRootView();
                    }
                    else
                    {
                        // The push is awaited on the main thread, so the new page is already on
                        // the stack when the loop below reads its count.
                        await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await NavigateToPage(page, args);
                            // The loop starts below the new page on top and removes down to the
                            // old copy, from the highest index down so lower indices stay valid.
                            // Example: stack Root, A, B, C with A at index 1; after pushing A' the
                            // count is 5, i runs 3, 2, 1 removing C, B and A, leaving Root, A'.
                            for (var i = Navigation.NavigationStack.Count - 2; i >= existingPageIndex; i--)
                            {
                                Navigation.RemovePage(Navigation.NavigationStack[i]);
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown, so the returned task completes normally.
                Logger.LogError(e, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public Task<Page> NavigateBack()
        {
            IsBusy = true;
            Task<Page> returnValue = null;
            try
            {
                // On the first-time landing screen going back is refused and null is returned
                // instead of a task.
                if (CurrentPage == PageName.FirstTimeLandingView)
                {
                    return null;
                }

                // On the main thread the task of the unanimated pop is handed back to the caller.
                if (Helpers.IsMainThread())
                {
                    returnValue = Navigation.PopAsync(false);
                }
                else
                {
                    // Off the main thread the pop is queued on the main thread.
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(
                        () => returnValue = Navigation.PopAsync(false));
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, true);
            }
            finally
            {
                IsBusy = false;
            }

            return returnValue;
        }

        public Task NavigateBackToRootView()
        {
            IsBusy = true;
            Task returnValue = null;
            try
            {
                if (Helpers.IsMainThread())
                {
                    // Pops every page above the root without animation, leaving the root page as
                    // the only one.
                    returnValue = Navigation.PopToRootAsync(false);
                }
                else
                {
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(
                        () => returnValue = Navigation.PopToRootAsync(false));
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, true);
            }
            finally
            {
                IsBusy = false;
            }

            return returnValue;
        }

        public void ResetRootView()
        {
            IsBusy = true;
            try
            {

                // The page to keep as the new root is the first-time landing view when that is the
                // current screen, otherwise the login view.
                var pageToReset = CurrentPage is PageName.FirstTimeLandingView ? typeof(FirstTimeLandingView) : typeof(LoginView);
                var resetToPage = Navigation.NavigationStack.FirstOrDefault(item => item.GetType() == pageToReset);
                // If that page is not on the stack the stack is left unchanged.
                if (resetToPage is null)
                {
                    return;
                }

                // Every page below the kept page is removed. Example: stack Landing, Login, Home
                // with the login view kept gives index 0, so Landing is removed and Login becomes
                // the root; if the kept page is already at 0, index is -1 and nothing is removed.
                var index = Navigation.NavigationStack.ToList().IndexOf(resetToPage) - 1;
                for (var i = index; i >= 0; i--)
                {
                    Navigation.RemovePage(Navigation.NavigationStack[i]);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Must name the same screen-to-view pairs as NavigateToPage, because NavigateTo matches
        /// stack pages by exact type against this result.
        /// </summary>
        private static Type GetViewType(PageName pageName)
        {
            switch (pageName)
            {
                case PageName.AppUpgradeView:
                    return typeof(AppUpgradeView);

                case PageName.AutoPaymentView:
                    return typeof(AutoPaymentView);

                case PageName.ChangeAllocationsView:
                    return typeof(ChangeAllocationsView);

                case PageName.ChangeBeneficiariesView:
                    return typeof(ChangeBeneficiariesView);

                case PageName.ChooseAccountView:
                    return typeof(ChooseAccountView);

                case PageName.PaymentConfirmationView:
                    return typeof(PaymentConfirmationView);

                case PageName.ContactCollectionView:
                    return typeof(ContactCollectionView);

                case PageName.ContactUsView:
                    return typeof(ContactUsView);

                case PageName.FirstTimeLandingView:
                    return typeof(FirstTimeLandingView);

                case PageName.ForgotPasswordView:
                    return typeof(ForgotPasswordView);

                case PageName.ForgotUsernameView:
                    return typeof(ForgotUsernameView);

                case PageName.HomeView:
                    return typeof(HomeView);

                case PageName.InboxView:
                    return typeof(InboxView);

                case PageName.InboxNotificationView:
                    return typeof(InboxNotificationView);

                case PageName.LoginView:
                    return typeof(LoginView);

                case PageName.LoginSettingsView:
                    return typeof(LoginSettingsView);

                case PageName.NewBusinessPolicyListView:
                    return typeof(NewBusinessPolicyListView);

                case PageName.NewBusinessPolicyStatusView:
                    return typeof(NewBusinessPolicyStatusView);

                case PageName.PaymentsView:
                    return typeof(PaymentsView);

                case PageName.PaymentSuccessView:
                    return typeof(PaymentSuccessView);

                case PageName.PolicyDetailsView:
                    return typeof(PolicyDetailsView);

                case PageName.PreferencesView:
                    return typeof(PreferencesView);

                case PageName.ProcessPaymentView:
                    return typeof(ProcessPaymentView);

                case PageName.ProductContentView:
                    return typeof(ProductContentView);

                case PageName.RegisterUserView:
                    return typeof(RegisterUserView);

                case PageName.RegistrationView:
                    return typeof(RegistrationView);

                case PageName.RegistrationContactsView:
                    return typeof(RegistrationContactsView);

                case PageName.RegistrationStep2View:
                    return typeof(RegistrationStep2View);

                case PageName.RequestFundsView:
                    return typeof(RequestFundsView);

                case PageName.ResetPasswordView:
                    return typeof(ResetPasswordView);

                case PageName.SendEmailView:
                    return typeof(SendEmailView);

                case PageName.ShowPdfView:
                    return typeof(ShowPdfView);

                case PageName.UpdateContactsView:
                    return typeof(UpdateContactsView);

                case PageName.WebFormsView:
                    return typeof(WebFormsView);

                case PageName.WelcomeSetupView:
                    return typeof(WelcomeSetupView);

                // Unmapped screens map to BaseView, so only a page whose runtime type is exactly
                // BaseView would match on the stack.
                default:
                    return typeof(BaseView);
            }
        }

        /// <summary>
        /// Maps a screen to its view model. The page itself is found by PageLocator from the view
        /// model's name, so this table and GetViewType must name the same pairs.
        /// </summary>
        private async Task NavigateToPage(PageName pageName, params object[] args)
        {
            switch (pageName)
            {
                case PageName.AppUpgradeView:
                    await Navigate<AppUpgradeViewModel>(args);
                    break;
                case PageName.AutoPaymentView:
                    await Navigate<AutoPaymentViewModel>(args);
                    break;
                case PageName.ChangeAllocationsView:
                    await Navigate<ChangeAllocationsViewModel>(args);
                    break;
                case PageName.ChangeBeneficiariesView:
                    await Navigate<ChangeBeneficiariesViewModel>(args);
                    break;
                case PageName.ChooseAccountView:
                    await Navigate<ChooseAccountViewModel>(args);
                    break;
                case PageName.PaymentConfirmationView:
                    await Navigate<PaymentConfirmationViewModel>(args);
                    break;
                case PageName.ContactCollectionView:
                    await Navigate<ContactCollectionViewModel>(args);
                    break;
                case PageName.ContactUsView:
                    await Navigate<ContactUsViewModel>(args);
                    break;
                case PageName.FirstTimeLandingView:
                    await Navigate<FirstTimeLandingViewModel>(args);
                    break;
                case PageName.ForgotPasswordView:
                    await Navigate<ForgotPasswordViewModel>(args);
                    break;
                case PageName.ForgotUsernameView:
                    await Navigate<ForgotUsernameViewModel>(args);
                    break;
                case PageName.HomeView:
                    await Navigate<HomeViewModel>(args);
                    break;
                case PageName.InboxView:
                    await Navigate<InboxViewModel>(args);
                    break;
                case PageName.InboxNotificationView:
                    await Navigate<InboxNotificationViewModel>(args);
                    break;
                case PageName.LoginView:
                    await Navigate<LoginViewModel>(args);
                    break;
                case PageName.LoginSettingsView:
                    await Navigate<LoginSettingsViewModel>(args);
                    break;
                case PageName.NewBusinessPolicyListView:
                    await Navigate<NewBusinessPolicyListViewModel>(args);
                    break;
                case PageName.NewBusinessPolicyStatusView:
                    await Navigate<NewBusinessPolicyStatusViewModel>(args);
                    break;
                case PageName.PaymentsView:
                    await Navigate<PaymentsViewModel>(args);
                    break;
                case PageName.PaymentSuccessView:
                    await Navigate<PaymentSuccessViewModel>(args);
                    break;
                case PageName.PolicyDetailsView:
                    await Navigate<PolicyDetailsViewModel>(args);
                    break;
                case PageName.PreferencesView:
                    await Navigate<PreferencesViewModel>(args);
                    break;
                case PageName.ProcessPaymentView:
                    await Navigate<ProcessPaymentViewModel>(args);
                    break;
                case PageName.ProductContentView:
                    await Navigate<ProductContentViewModel>(args);
                    break;
                case PageName.RegisterUserView:
                    await Navigate<RegisterUserViewModel>(args);
                    break;
                case PageName.RegistrationView:
                    await Navigate<RegistrationViewModel>(args);
                    break;
                case PageName.RegistrationContactsView:
                    await Navigate<RegistrationContactsViewModel>(args);
                    break;
                case PageName.RegistrationStep2View:
                    await Navigate<RegistrationStep2ViewModel>(args);
                    break;
                case PageName.RequestFundsView:
                    await Navigate<RequestFundsViewModel>(args);
                    break;
                case PageName.ResetPasswordView:
                    await Navigate<ResetPasswordViewModel>(args);
                    break;
                case PageName.SendEmailView:
                    await Navigate<SendEmailViewModel>(args);
                    break;
                case PageName.ShowPdfView:
                    await Navigate<ShowPdfViewModel>(args);
                    break;
                case PageName.UpdateContactsView:
                    await Navigate<UpdateContactsViewModel>(args);
                    break;
                case PageName.WebFormsView:
                    await Navigate<WebFormsViewModel>(args);
                    break;
                case PageName.WelcomeSetupView:
                    await Navigate<WelcomeSetupViewModel>(args);
                    break;
                // Unmapped screens complete at once without navigating.
                default:
                    await Task.Delay(0);
                    break;
            }
        }

        /// <summary>
        /// Builds the page for view model T through the page locator, hides its navigation bar and
        /// pushes it without animation.
        /// </summary>
        private Task Navigate<T>(params object[] args)
        {
            IsBusy = true;
            try
            {
                // When no view type fits the convention the locator throws and the catch below
                // logs it; a failure while building the page returns null instead.
                var page = PageLocatorService.ResolvePage(typeof(T), args);
                if (page is null)
                {
                    // No page was built, so an already completed task is returned and the stack is
                    // unchanged.
                    return Task.Delay(0);
                }

                NavigationPage.SetHasNavigationBar(page, false);
                if (Helpers.IsMainThread())
                {
                    // On the main thread the caller gets the push's own task and can await it.
                    return Navigation.PushAsync(page, false);
                }
                else
                {
                    // Off the main thread the push is only queued. The completed task returned
                    // below does not wait for the push, so stack checks that run right after it may
                    // not see the new page.
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(
                        () => Navigation.PushAsync(page, false));
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, true);
            }
            finally
            {
                IsBusy = false;
            }

            return Task.Delay(0);
        }
    }
}
