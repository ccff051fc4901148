/*
 * Shows the HTML content of one product class in a web view. Init takes the class name from the
 * first navigation argument and uses it as the page header. It then fetches the HTML for that
 * class from ConfigurationHandler and wraps it in an HtmlWebViewSource, which the view reads
 * through ProductContentSource. The loading flag is raised around the fetch and cleared on every
 * path, and failures are only logged.
 */
using System;
using Microsoft.Maui.Controls;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// The overview page of a policy's product: the configuration's HTML for the product class
    /// (the navigation argument).
    /// </summary>
    public class ProductContentViewModel : BaseViewModel
    {
        #region Private Members
        private WebViewSource productContentSource;
        #endregion Private Members

        #region Properties
        /// <summary>
        /// Assigning a new source raises the change notification, which lets the bound web view
        /// pick up the newly loaded HTML.
        /// </summary>
        public WebViewSource ProductContentSource { get => productContentSource; set { productContentSource = value; OnPropertyChanged(nameof(ProductContentSource)); } }
        #endregion Properties

        #region Overridable Methods
        /// <summary>
        /// Because Init is async void, the caller cannot await the fetch, so the page can appear
        /// before its content. For the same reason, every exception has to be caught inside this
        /// method.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeaderLeftButton = "navigate_back_icon.png";
                // When HasValidItem(true) rejects the arguments, nothing is fetched and the header
                // stays unset. The finally block still runs and clears IsLoading.
                if (!args.HasValidItem(true))
                {
                    return;
                }

                var productClass = args[0].ToString();
                PageHeader = productClass;
                IsLoading = true;
                var html = await ConfigurationHandler.GetProductContent(productClass);
                // A null answer becomes an empty page rather than an HtmlWebViewSource whose Html
                // is null.
                ProductContentSource = new HtmlWebViewSource { Html = html ?? string.Empty };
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

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ProductContentView;
            AnalyticsService.LogScreenToGoogleAnalytics("Product Content");
        }
        #endregion Overridable Methods
    }
}
