using System;
using System.IO;
using PelveTra.Business;
using PelveTra.Models;
using PelveTra.Utilities;

namespace PelveTra.ViewModels
{
    /// <summary>
    /// Shows and shares a policy document (PDF). Args: a Uri of the document, or a document id,
    /// then optionally the title. The document is saved in the PDF folder; the view shows and
    /// shares it by DocumentName and deletes filePath when the page is left.
    /// </summary>
    public class ShowPdfViewModel : BaseViewModel
    {
        #region Private Members
        private string documentName;
        private bool isDocumentAvailable = true;
        private IPlatformUtilities platformHelper;
        #endregion Private Members

        #region Properties
        /// <summary>
        /// The saved PDF's file name; the view loads it when this changes.
        /// </summary>
        public string DocumentName { get => documentName; set { documentName = value; OnPropertyChanged(nameof(DocumentName)); } }
        public bool IsDocumentAvailable { get => isDocumentAvailable; set { isDocumentAvailable = value; OnPropertyChanged(nameof(IsDocumentAvailable)); } }
        private IPlatformUtilities PlatformHelper => platformHelper ??= DependencyProvider.Instance.GetInstance<IPlatformUtilities>();

        /// <summary>
        /// The PDF written to the PDF folder; the view deletes it when the page is left.
        /// </summary>
        public string filePath;
        #endregion Properties

        #region Overridable Methods
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageHeaderLeftButton = "navigate_back_icon.png";
                if (!args.HasValidItem(true))
                {
                    IsDocumentAvailable = false;
                    return;
                }

                IsLoading = true;
                var uri = args[0] as Uri;
                var documentId = uri == null ? args[0].ToString() : null;
                PageHeader = args.Length > 1 && args[1] != null ? args[1].ToString() : "Document";

                var response = uri != null ? await PolicyManagerHandler.GetDataStream(uri) : await PolicyManagerHandler.GetDataStream(documentId);
                if (response == null || !response.IsSuccess || response.Result == null)
                {
                    IsDocumentAvailable = false;
                    if (response?.ErrorMessage == SESSION_TIMEOUT)
                    {
                        DisplayAuthenticationError = true;
                    }
                    return;
                }

                var name = uri != null ? Path.GetFileName(uri.LocalPath) : documentId;
                if (!name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    name += ".pdf";
                }

                filePath = PlatformHelper.SavePdf(response.Result, name);
                IsDocumentAvailable = true;
                DocumentName = name;

                if (documentId != null)
                {
                    ConfigurationHandler.UpdateDocumentAsRead(documentId);
                }
            }
            catch (Exception ex)
            {
                IsDocumentAvailable = false;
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
            Navigator.CurrentPage = PageName.ShowPdfView;
            AnalyticsService.LogScreenToGoogleAnalytics("Show PDF");
        }
        #endregion Overridable Methods
    }
}
