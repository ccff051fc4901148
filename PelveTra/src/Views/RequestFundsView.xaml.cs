using System.ComponentModel;
using PelveTra.ViewModels;
using PelveTra.Controls;

namespace PelveTra.Views;

/// <summary>
/// Represents the view page where user can request a fund using some steps.
/// </summary>
public partial class RequestFundsView : LoggedInBaseView
{
    #region VIEWMODEL PROPERTIES
    /// <summary>
    /// Gets the binding context.
    /// </summary>
    private RequestFundsViewModel RequestFundsVM =>
        BindingContext as RequestFundsViewModel ?? new RequestFundsViewModel();
    #endregion

    #region CTOR
    /// <summary>
    /// Create an instance for RequestFundsView class.
    /// </summary>
    public RequestFundsView()
    {
        InitializeComponent();
    }
    #endregion

    #region METHODS

    /// <inheritdoc/>
    public override void InitializeControls()
    {
        base.InitializeControls();
        CurrentViewModel.PropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// Handle the changes of the properties of view model.
    /// </summary>
    /// <param name="sender">The sender for property changed event.</param>
    /// <param name="e">The property changed event arguments.</param>
    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "InitializeFundsRequestUI" ||
            e.PropertyName == "EntryFundAmount" ||
            e.PropertyName == "FundAmount")
            fundAmountStep.OnViewModelPropertyChanged(e.PropertyName);

        if(e.PropertyName == "FundMode")
            fundModeStep.OnViewModelPropertyChanged(e.PropertyName);

        // Lay out only when the step becomes visible, not when it is hidden.
        if (e.PropertyName == "IsFundModeStepVisible" &&
            RequestFundsVM.IsFundModeStepVisible)
            fundModeStep.PlaceLoanWithdrawalLayouts();

        // Load the disclosure only when the submit step is shown.
        if (e.PropertyName == "IsSubmitStepVisible" &&
            RequestFundsVM.IsSubmitStepVisible)
            submitStep.InitializeDisclosureContent();

        // A new step title means the step changed, so jump to the top without animation.
        if (e.PropertyName == "StepTitle")
            scrollView.ScrollToAsync(0, 0, false);
    }

    /// <summary>
    /// Scroll to the position of the tapped disclosure label in the submit 
    /// step as soon as the user taps on read more / read less.
    /// </summary>
    /// <param name="sender">The sender for the tapped event.</param>
    /// <param name="e">The event arguments for the tapped event.</param>
    private async void OnDisclosureReadMoreOrLessTapped(object? sender, EventArgs e)
    {
        if (sender is Label labelSender)
        {
            // Waits briefly after read more / read less so the scroll uses the label's position
            // after the text has expanded or collapsed.
            await Task.Delay(100);
            // The label's Y plus the submit step's Y gives its offset in the scrolled content,
            // less 20 so it is not flush with the top; for example, 300 + 150 - 20 scrolls to 430.
            await scrollView.ScrollToAsync(0, labelSender.Y +
                                             submitStep.Y - 20, true);
        }
    }
    #endregion
}
