/*
 * Shows one of two web pages in a view, chosen by the page title passed to Init, and routes links
 * tapped inside it. Init sets the header and WebSourceUrl. HandleWebPageNavigation then sends each
 * tapped link to the PDF viewer, the phone dialer, the email command, the Contacts page or the
 * system browser.
 */
using PelveTra.Utilities;
using PelveTra.Models;
using PageName = PelveTra.Models.PageName;

namespace PelveTra.ViewModels
{
    public class WebFormsViewModel : BaseViewModel
    {
        private string webSourceUrl;

        public string WebSourceUrl
        {
            get { return webSourceUrl; }
            set
            {
                webSourceUrl = value;
                OnPropertyChanged(nameof(WebSourceUrl));
            }
        }

        public override async void Init(params object[] args)
        {
            try
            {
                IsLoading = true;
                await Task.Delay(10);
                base.Init(args);
                // When there is no usable first argument, Init returns before setting the header
                // or URL, and the finally block still clears IsLoading.
                if (!args.HasValidItem(true))
                {
                    return;
                }

                PageHeader = args[0].ToString();
                // Only the exact title "Forms" picks the forms page. Any other title loads the
                // legal page.
                if (PageHeader == "Forms")
                {
                    WebSourceUrl = "https://www.insurer.example/customer/mobile/service-forms";
                    AnalyticsService.LogScreenToGoogleAnalytics("Forms Page");
                }
                else //Legal
                {
                    WebSourceUrl = "https://www.insurer.example/customer/mobile/Legal-and-Privacy-Information";
                    AnalyticsService.LogScreenToGoogleAnalytics("Legal Screen");
                }
                
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.WebForms;
        }

        public async Task HandleWebPageNavigation(string url, bool isPdf, bool loadExternalUrl)
        {
            try
            {
                IsLoading = true;
                //Try and guarantee that LoadingScreen gets at least a cursory display to the user
                await Task.Delay(5);
                
                // The checks run in order, so a link flagged as a PDF is opened in the viewer even
                // when it has a tel: or mailto: prefix.
                if (isPdf)
                {
                    await Navigator.NavigateTo(PageName.PDFViewer, new Uri(url));
                }
                else if (url.StartsWith("tel:"))
                {
                    // The prefix and the hyphens are removed before dialing, so "tel:1-2-3" dials
                    // "123".
                    Helpers.MakePhoneCall(url.Replace("tel:", string.Empty).Replace("-",string.Empty));
                }
                else if (url.StartsWith("mailto:"))
                {
                    EmailClientCommand.Execute(url.Replace("mailto:", ""));
                }
                else if (url.Contains("ContactUs")&&Navigator.CurrentPage!=PageName.Contacts)
                {
                    await Navigator.NavigateTo(PageName.Contacts);
                }
                else if (loadExternalUrl)
                {
                    await Browser.OpenAsync(new Uri(url));
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
            finally
            {
                // IsLoading is cleared after every link, whether or not it was handled or threw.
                IsLoading = false;
            }
        }
    }
}
