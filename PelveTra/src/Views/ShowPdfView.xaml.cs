/*
 * Displays a PDF in a web view. When the view model's DocumentName changes, the platform helper
 * turns that name into a URL for the web view. The share icon passes the same name to the platform
 * helper. Pressing back deletes the view model's file before the normal back handling runs.
 */
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class ShowPdfView : LoggedInBaseView
{
    /// <summary>
    /// When BindingContext is not a ShowPdfViewModel, each read gets a new instance instead of the
    /// page's view model.
    /// </summary>
    ShowPdfViewModel ShowPdfVM => BindingContext as ShowPdfViewModel ?? new ShowPdfViewModel();
    private IPlatformUtilities platformHelper;
    /// <summary>
    /// Resolved on first use and cached afterwards.
    /// </summary>
    public IPlatformUtilities PlatformHelper => platformHelper ??= DependencyProvider.Instance.GetInstance<IPlatformUtilities>();



    public ShowPdfView()
    {
        InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        CurrentViewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only DocumentName changes reload the web view; other property changes are ignored.
        if (e.PropertyName == nameof(ShowPdfVM.DocumentName))
        {
            string url = PlatformHelper.GetPdfUrl(ShowPdfVM.DocumentName);
            webview.Source = new UrlWebViewSource { Url = url };
        }
    }


    void OnShareIconTapped(object sender, EventArgs e)
    {
        // Sharing does nothing while no document is available.
        if (ShowPdfVM.IsDocumentAvailable)
        {
            PlatformHelper.SharePdf("Share", ShowPdfVM.DocumentName);
        }
    }
  
    protected override bool OnBackButtonPressed()
    {    
        if (BindingContext is ShowPdfViewModel viewModel)
        {
            // File.Delete is called only when a file exists at filePath.
            if (File.Exists(viewModel.filePath))
            {
                File.Delete(viewModel.filePath);
            }
        }
        return base.OnBackButtonPressed();    
    }

}
