namespace PelveTra.Views;

/// <summary>
/// Displays a confirmation popup after a change-strategy-allocation
/// request has been sent.
/// </summary>
public partial class ChangeAllocationsSuccessPopup : ContentView
{
    /// <summary>
    /// Sets no BindingContext; the host must supply CloseSuccessPopupCommand and PolicyNumber.
    /// </summary>
    public ChangeAllocationsSuccessPopup()
    {
        InitializeComponent();
    }
}
