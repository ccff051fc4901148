using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using PelveTra.Controls;
using PelveTra.Utilities;
using System;

namespace PelveTra.Handlers
{
    public class CustomWebViewHandler
    {
        public static void InitializeCustomWebView()
        {
            // Runs for every WebView, but only CustomWebView instances get these settings.
            WebViewHandler.Mapper.AppendToMapping("CustomWebView", (handler, view) =>
            {
#if ANDROID
                try
                {
                    if (view is CustomWebView webView)
                    {
                        handler.PlatformView.Settings.JavaScriptEnabled = true;
                        // File access lets pages loaded from file URLs, such as the bundled pdf.js
                        // viewer, read local PDFs; universal access stays off, so file pages
                        // cannot reach other origins.
                        handler.PlatformView.Settings.AllowFileAccess = true;
                        handler.PlatformView.Settings.AllowFileAccessFromFileURLs = true;
                        handler.PlatformView.Settings.AllowUniversalAccessFromFileURLs = false;
                        handler.PlatformView.SetBackgroundColor(Android.Graphics.Color.Transparent);
                        handler.PlatformView.Settings.SetSupportMultipleWindows(false);
                        // A new handler is added each time this mapping runs for the same view.
                        handler.PlatformView.ScrollChange += (send, e) =>
                        {
                            webView.NotifyContentScrolled(e.ScrollY);
                        };
                    }
                }
                catch(Exception ex)
                {
                    // A failure while configuring the WebView is logged and swallowed, so the view
                    // still appears with its defaults.
                    DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex);
                }
#endif
            });
        }
    }
}
