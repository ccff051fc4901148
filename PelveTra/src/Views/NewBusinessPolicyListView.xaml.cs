/*
 * Lists new-business policies, slides an app menu in from the right and out again, logs menu
 * opens, hands tapped policies to the view model for navigation and blocks the back button.
 */
using PelveTra.Business;
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;
using Microsoft.Maui.Controls;
using System;


namespace PelveTra.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewBusinessPolicyListView : BaseView
{
    /// <summary>
    /// Falls back to a new, unbound view model when BindingContext is missing or another type.
    /// </summary>
    public NewBusinessPolicyListViewModel NBPolicyListVM => BindingContext as NewBusinessPolicyListViewModel ?? new ();

    public NewBusinessPolicyListView()
    {
        InitializeComponent();
        // Starts the menu one screen-width right, off-screen.
        appMenu.TranslationX = App.ScreenWidth;
    }

    private void OnPageRightNavigationTapped(object sender, EventArgs e)
    {
        appMenu.TranslateTo(0, 0, 250, Easing.Linear);
        DependencyProvider.Instance.GetInstance<IUserActivityDataManager>().LogUAEvent(ActivityEventType.MENUOPEN, "", "", null);
    }

    private void  OnHideAppMenuTapped(object sender, EventArgs e)
    {
        appMenu.TranslateTo(App.ScreenWidth, 0, 250, Easing.Linear);
    }

    private async void OnNBPolicySelected(object sender, TappedEventArgs e)
    {
        await NBPolicyListVM.NavigateToNBPolicyStatus ((NewBusinessPolicy)e.Parameter);
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the back press, so this page stays open.
        return true;
    }
}
