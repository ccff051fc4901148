using PelveTra.Models;

namespace PelveTra.Views;

public partial class PaymentsView : LoggedInBaseView
{
    /// <summary>
    /// The payments hub: a "PAYMENTS" tab (scheduled payments and payments due) and a "HISTORY"
    /// tab, with the scheduled-payment details and edit-payment popups over them.
    /// </summary>
    public PaymentsView()
    {
        InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        SetCarouselTabs();
    }

    private void SetCarouselTabs()
    {
        // The tabs share the page's view model, as the policy details tabs do.
        var paymentsTab = new PaymentsTabContent { BindingContext = BindingContext };
        var historyTab = new PaymentHistoryTabContent { BindingContext = BindingContext };

        carouselView.ItemSource = new List<CarouselItemInfo>
        {
            new CarouselItemInfo
            {
                Title = "PAYMENTS",
                Position = 0,
                CarouselItemTemplate = paymentsTab,
                ContentScrollView = paymentsTab.ContentScrollView,
                IsTabSeparatorVisible = true
            },
            new CarouselItemInfo
            {
                Title = "HISTORY",
                Position = 1,
                CarouselItemTemplate = historyTab,
                ContentScrollView = historyTab.ContentScrollView
            }
        };
    }
}
