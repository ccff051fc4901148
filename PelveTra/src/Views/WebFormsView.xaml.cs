/*
 * Filters a web page's navigation: PDF, phone, mail, contact and certain outside links are
 * cancelled, and every URL goes to the view model with two flags. Setting the view model's reload
 * flag re-initialises the page by title and hides the app menu.
 */
using PelveTra.Utilities;
using PelveTra.ViewModels;
using Microsoft.Maui.Controls;

namespace PelveTra.Views
{
    public partial class WebFormsView : LoggedInBaseView
    {
        /// <summary>
        /// Without a matching binding context, each read returns a new instance.
        /// </summary>
        private ViewModels.WebFormsViewModel WebFormsVM => BindingContext as ViewModels.WebFormsViewModel ?? new ViewModels.WebFormsViewModel();

        public WebFormsView()
        {
            InitializeComponent();
        }

        public override void InitializeControls()
        {
            base.InitializeControls();

            CurrentViewModel.PropertyChanged += OnWebFormsViewModelPropertyChanged;
        }

        private void OnWebFormsViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(WebFormsVM.ReloadWebPage) && WebFormsVM.ReloadWebPage)
            {
                WebFormsVM.Init(WebFormsVM.webPageTitle);
                // Clearing the flag lets a later true trigger another reload; any change event
                // from this reset is skipped because the value is then false.
                WebFormsVM.ReloadWebPage = false;
                HideAppMenu();
            }
        }

        private async void OnWebPageNavigating(object? sender, WebNavigatingEventArgs e)
        {
            bool isPdfNavigation = Helpers.IsPdfUrl(e.Url);
            bool isExternalNavigation = IsExternalUrl(e.Url);

            // Cancelling only stops the web view from loading the URL.
            e.Cancel = isPdfNavigation || e.Url.StartsWith("tel:") || e.Url.StartsWith("mailto:") || e.Url.Contains("ContactUs") || isExternalNavigation;

            await WebFormsVM.HandleWebPageNavigation(e.Url, isPdfNavigation, isExternalNavigation);
        }

        private bool IsExternalUrl(string url)
        {
            // Two home addresses must match exactly; the rest match as substrings.
            return url == "https://www.insurer.example" || url == "http://www.insurer.example/" || url.Contains("finra.org") || url.Contains("sipc.org") || url.Contains("Privacy-Policies-of-Insurer-Affiliates");
        }

        private void OnWebPageNavigated(object sender, WebNavigatedEventArgs e)
        {
            WebFormsVM.IsLoading = false;
        }
    }
}
