namespace PelveTra.Views;

public partial class PolicyDocumentsTab : ContentView
{
    /// <summary>
    /// Gets the scroll view of the tab, so the host can place tooltips over it.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    /// <summary>
    /// The "DOCUMENTS" tab: the policy's documents, newest marked "NEW"; a tap opens one through
    /// the page's ViewDocumentCommand.
    /// </summary>
    public PolicyDocumentsTab()
    {
        InitializeComponent();
    }
}
