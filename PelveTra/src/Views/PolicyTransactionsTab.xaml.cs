/*
 * Exposes the tab's scroll view and, when the user scrolls near the bottom, asks the bound view
 * model for the next set of transaction history records.
 */
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class PolicyTransactionsTab : ContentView
{
    public ScrollView ContentScrollView => scrollView;

    public PolicyTransactionsTab()
    {
        InitializeComponent();
    }

    private async void OnScrollViewScrolled(object sender, ScrolledEventArgs e)
    {
        if (this.BindingContext is PolicyDetailsViewModel viewModel)
        {
            // The bottom threshold is content height minus viewport height minus 10; for example,
            // content 1000 and view 400 trigger at ScrollY 590 or more.
            if (scrollView.ScrollY >= (scrollView.ContentSize.Height - scrollView.Height - 10))
            {
                await viewModel.FetchNextTransactionsHistoryRecordSet();
            }
        }
    }
}
