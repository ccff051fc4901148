/*
 * Intercepts navigation in the popup's web view. A fixed set of external pages opens in the system
 * browser, and mailto links go to the email helper; both cancel the in-view load, and any other
 * URL loads normally.
 */
namespace PelveTra.Views;
using PelveTra.Utilities;

public partial class WebViewPopup : ContentView
{
    public WebViewPopup()
    {
        InitializeComponent();
    }
    protected void OnNavigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            // The URL must match one of these strings exactly.
            if (e.Url == "http://www.company.example" || e.Url == "https://www.company.example" || e.Url == "http://www.finra.org/" || e.Url == "http://www.sipc.org/" || e.Url == "https://www.company.example/privacy-policies")
            {
                Browser.OpenAsync(new Uri(e.Url));
                e.Cancel = true;

            }
            else if (e.Url.StartsWith("mailto:"))
            {
                // Removes the scheme so only the address is passed, with an empty subject and
                // body.
                Helpers.SendEmail((e.Url.Replace("mailto:","")), "","");
                e.Cancel = true;
            }
        }
        catch (Exception ex)
        {
            // The error is logged and not rethrown.
            DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex, false);
        }
    }
}
