using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class ChangeBeneficiariesStep1 : ContentView
{
    /// <summary>
    /// Step 1 of change beneficiaries: the primary and contingent beneficiaries with their
    /// percentages and total, and the link that adds a beneficiary.
    /// </summary>
    public ChangeBeneficiariesStep1()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Shows the pinned total while the total under the lists lies below the visible part of the
    /// scroll view, and hides it once that total scrolls into view.
    /// </summary>
    public void SetTotalOverlayVisibility()
    {
        totalOverlay.IsVisible = inlineTotal.Y + inlineTotal.Height > scrollView.ScrollY + scrollView.Height;
    }

    private void OnScrolled(object sender, ScrolledEventArgs e)
    {
        SetTotalOverlayVisibility();
    }

    private void OnAddBeneficiaryTapped(object sender, EventArgs e)
    {
        // Same command as a card's "Edit Details", in its "Add" form with no beneficiary yet.
        if (BindingContext is ChangeBeneficiariesViewModel vm)
        {
            vm.AddEditBeneficairyCommand.Execute(new object[] { "Add", null });
        }
    }
}
