/*
 * Code-behind for a payments tab that toggles its scheduled-payments list between showing one
 * entry and showing all entries. The tap handler reads the bound PaymentsViewModel, replaces its
 * displayed list and link text, rotates the arrow image, and animates the list's HeightRequest.
 */
using PelveTra.Models;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class PaymentsTabContent : ContentView
{
    /// <summary>
    /// Height of one row, recorded on expand so that collapse can animate back to it; it is 0 until
    /// the first expand.
    /// </summary>
    double scheduledPaymentsItemHeight;
    public ScrollView ContentScrollView => scrollView;
    public PaymentsTabContent()
    {
        InitializeComponent();
    }

    public void OnShowMoreLessSheduledPaymentsTapped(object sender, EventArgs e)
    {
        if (BindingContext is not PaymentsViewModel viewModel) return;
        // More than one entry on screen means the list is expanded, so this branch collapses it.
        if (viewModel.ScheduledPaymentInfoList.Count > 1)
        {
            new Animation(f => scheduledPaymentsList.HeightRequest = f, scheduledPaymentsList.Height, scheduledPaymentsItemHeight)
                   .Commit(scheduledPaymentsList, "ScheduledPayments", 16, 400, Easing.Linear);
            viewModel.ScheduledPaymentInfoList = viewModel.scheduledPaymentList.Take(1).ToList();
            viewModel.SheduledPaymentShowMoreLinkText = $"Show {viewModel.scheduledPaymentList.Count - 1} More";
            showMoreLessSheduledPaymentsImage.Rotation = 0;
        }
        else
        {
            // The first rendered row is measured before the list grows, while only that row is
            // shown.
            scheduledPaymentsItemHeight = scheduledPaymentsList.Children[0].Height;
            viewModel.ScheduledPaymentInfoList = viewModel.scheduledPaymentList.ToList();
            viewModel.SheduledPaymentShowMoreLinkText = "Show Less";
            showMoreLessSheduledPaymentsImage.Rotation = 180;
            // Height is the rows plus 10-unit gaps between them, for example 3 rows of 50 give 150
            // + 20 = 170.
            var height = viewModel.ScheduledPaymentInfoList.Count * scheduledPaymentsItemHeight + ((viewModel.ScheduledPaymentInfoList.Count - 1) * 10);
            new Animation(f => scheduledPaymentsList.HeightRequest = f, scheduledPaymentsList.Height, height)
                   .Commit(scheduledPaymentsList, "ScheduledPayments", 16, 400, Easing.Linear);
        }
    }
}
