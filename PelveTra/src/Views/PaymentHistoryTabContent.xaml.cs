/*
 * Code-behind for a payment history view that expands and collapses a filter list with a height
 * animation, passes the tapped filter to the payments view model, and asks it for more records
 * when the user scrolls near the bottom.
 */
using System;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class PaymentHistoryTabContent : ContentView
{
    public ScrollView ContentScrollView => scrollView;

    /// <summary>
    /// If the binding context is not a PaymentsViewModel, each access returns a new instance, so
    /// changes made through it do not reach the bound view model.
    /// </summary>
    private PaymentsViewModel PaymentsVM => BindingContext as PaymentsViewModel ?? new PaymentsViewModel();

    public PaymentHistoryTabContent()
    {
        InitializeComponent();
    }

    void ShowHideDateRangeFilter(object sender, EventArgs e)
    {
    }

    async void ShowHideFilter(object sender, EventArgs e)
    {
        if (filterItemsLayout.IsVisible)
        {
            var animation = new Animation(f => filterItemsLayout.HeightRequest = f,
                    filterItemsLayout.Height, 0);
            animation.Commit(filterItemsLayout, "FilterItemsLayout", length: 250);

            // Waits well past the 250 ms animation before hiding, so the collapse is visible.
            await Task.Delay(800);

            filterItemsLayout.IsVisible = false;
            PaymentsVM.AccessibilityPaymentFilter = "Filter Collapsed";
        }
        else
        {
            // Expanding is ignored while history is loading.
            if (PaymentsVM.IsPaymentHistoryLoading)
            {
                return;
            }

            filterItemsLayout.IsVisible = true;
                     
            // Target height is 50 per filter entry, e.g. 4 entries give 200.
            var animation = new Animation(d => filterItemsLayout.HeightRequest = d, 
				0, PaymentsVM.PaymentHistoryFilterList.Count * 50);
			animation.Commit(filterItemsLayout, "FilterItemsLayout", length: 250);
            PaymentsVM.AccessibilityPaymentFilter = "Filter expanded";
        }
    }

    async void OnFilterItemSelected(object sender, TappedEventArgs e)
    {
        filterItemsLayout.IsVisible = false;
        scrollView.ScrollToAsync(0, 0, false);
        
        await PaymentsVM.OnPaymentsFilterItemSelected((string)e.Parameter);
    }

    async void OnScrollViewScrolled(object sender, ScrolledEventArgs e)
    {
        // Fires within 10 units of the bottom, e.g. content 2000 and viewport 800 trigger at
        // ScrollY 1190.
        if (scrollView.ScrollY >= (scrollView.ContentSize.Height - scrollView.Height - 10))
        {
            await PaymentsVM.FetchNextPaymentHistoryRecordSet();
        }
    }

   }
