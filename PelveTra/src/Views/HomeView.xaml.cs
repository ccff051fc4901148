/*
 * Code-behind for the home screen. After the base class initializes its controls, it listens for
 * view model property changes to size the feedback tiles and hide section titles whose sections
 * have nothing to show. Tap handlers cast each gesture's parameter to its model type and pass it
 * to the view model.
 */
namespace PelveTra.Views;

using System.ComponentModel;
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;

/// <summary>
/// Represents the HomeView responsible for displaying policy statuses and notifications.
/// </summary>
public partial class HomeView : LoggedInBaseView
{
    /// <summary>
    /// When BindingContext is not a HomeViewModel, every access creates a separate new instance, so
    /// calls made through it do not reach the bound data.
    /// </summary>
    private HomeViewModel HomeVM => BindingContext as HomeViewModel ?? new HomeViewModel();

    /// <summary>
    /// Initializes a new instance of the <see cref="HomeView"/> class.
    /// </summary>
    public HomeView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Initialize controls.
    /// </summary>
    public override void InitializeControls()
    {
        base.InitializeControls();
        // The handler reads HomeVM, so this subscription is added only after the base
        // initialization has run.
        CurrentViewModel.PropertyChanged += OnHomeViewModelPropertyChanged;
    }

    /// <summary>
    /// Handles the property change event for the HomeViewModel.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data containing the property name and value.</param>
    private void OnHomeViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(HomeVM.FeedbackRatingList) && HomeVM.FeedbackRatingList.HasValidItem())
        {
            foreach (FeedbackRating feedbackRating in HomeVM.FeedbackRatingList)
            {
                // Splits the screen into five tiles after subtracting 68 from its width; a width
                // of 400 gives each tile 332 / 5.
                feedbackRating.TileWidth = (App.ScreenWidth - 68) / 5;
            }
        }

        // Titles are only hidden here and are not shown again when these flags become true.
        if (e.PropertyName is nameof(HomeVM.HasActivePolicies) or nameof(HomeVM.HasActivationPendingPolicies)
            && (!HomeVM.HasActivePolicies && !HomeVM.HasActivationPendingPolicies))
        {
            activePolicyTitle.IsVisible = false;
        }

        if (e.PropertyName is nameof(HomeVM.HasInactivePolicies) && !HomeVM.HasInactivePolicies)
        {
            inactivePolicyTitle.IsVisible = false;
        }

        if (e.PropertyName is nameof(HomeVM.IsAgentInfoVisible) or nameof(HomeVM.HasTPADetails)
            && !HomeVM.IsAgentInfoVisible && !HomeVM.HasTPADetails)
        {
            helpfulResourcesTitle.IsVisible = false;
        }
    }

    private async void OnReturnedPaymentPayNowTapped(object sender, TappedEventArgs e)
    {
        await HomeVM.MakePaymentForReturnedPayment((ReturnedPaymentInfo)e.Parameter);
    }

    private void OnReturnedPaymentCloseTapped(object sender, TappedEventArgs e)
    {
        HomeVM.CloseReturnedPaymentAlertCard((ReturnedPaymentInfo)e.Parameter);
    }

    private async void OnNBPolicySelected(object sender, TappedEventArgs e)
    {
        await HomeVM.NavigateToNBPolicyStatus((NewBusinessPolicy)e.Parameter);
    }

    private void OnActivePolicySelected(object sender, TappedEventArgs e)
    {
        // The card's policy number, not the card itself, is the command parameter.
        HomeVM.PolicyCardCommand.Execute(((PolicyCard)e.Parameter).PolicyNumber);
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the hardware back press, so this page is not popped.
        return true;
    }
}
