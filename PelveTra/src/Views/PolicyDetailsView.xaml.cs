/*
 * Builds a policy details screen as a carousel of tabs and connects those tabs to a shared context
 * menu, tooltip popup and date calendar. InitializeControls calls SetCarouselTabs, which finds the
 * policy flagged as current, asks IPolicyManager which tab names to show, and builds a carousel
 * item for each name it recognises. currentTabScrollView tracks the scroll view of the tab on
 * screen; carousel flips update it, and the context menu and tooltips use it for placement.
 * Calendar picks write interest-credited dates into the view model and run its command, and
 * tooltip text is looked up from the caption text of the tapped label.
 */
using PelveTra.Business;
using PelveTra.Controls;
using PelveTra.Models;
using PelveTra.Utilities;
using PelveTra.ViewModels;

namespace PelveTra.Views;

public partial class PolicyDetailsView : LoggedInBaseView
{
    /// <summary>
    /// Set in SetCarouselTabs and null when no policy is flagged current; here it is only read to
    /// attach the policy number to calendar log events.
    /// </summary>
    private Policy? currentPolicy;
    /// <summary>
    /// Starts as the first tab's scroll view and is replaced on each flip; the context menu reads
    /// ScrollY from it, and tooltips are anchored to it.
    /// </summary>
    private ScrollView? currentTabScrollView;
    private PolicySummaryTab? policySummaryTab;
    private PolicyTransactionsTab? policyTransactionsTab;
    private PolicyDetailsTab? policyDetailsTab;
    private PolicyLoansTab? policyLoansTab;
    private PolicyAllocationsTab? policyAllocationsTab;
    private PolicyBeneficiariesTab? policyBeneficiariesTab;
    private PolicyDocumentsTab? policyDocumentsTab;

    /// <summary>
    /// Lowercased caption text that exactly matches one of these entries is looked up under the
    /// single key "payment mode" in GetTooltipDescription.
    /// </summary>
    private static readonly List<string> PaymentFrequencyList = ["annual payment due", "monthly payment due", "quarterly payment due", "semi - annualy payment due",
        "semi - monthly payment due", "semi - weekly payment due"];
    
    /// <summary>
    /// When BindingContext is not a PolicyDetailsViewModel, each access returns a new instance, so
    /// values set through this property are only kept when the page is bound to the real view
    /// model.
    /// </summary>
    private PolicyDetailsViewModel PolicyDetailsVM => BindingContext as PolicyDetailsViewModel ?? new PolicyDetailsViewModel();

    public PolicyDetailsView()
    {
        InitializeComponent();

        // Subscribed once here, so every calendar result reaches OnInterestCreditedDateSelected,
        // whichever tab opened the calendar.
        CalendarDateSelected += OnInterestCreditedDateSelected;
    }

    /// <summary>
    /// The base setup runs before the tabs are built; as an async void override, the caller cannot
    /// await SetCarouselTabs or catch its exceptions.
    /// </summary>
    public override async void InitializeControls()
    {
        base.InitializeControls();
        await SetCarouselTabs();
    }

    private async Task SetCarouselTabs()
    {
        // Takes the first policy with IsCurrentPolicy set; a null result is passed on to the
        // policy manager as it is.
        currentPolicy = BusinessFacade.Instance.CurrentCustomer.PolicyList.Where(item => item.IsCurrentPolicy).FirstOrDefault();

        List<string> tabsList = await DependencyProvider.Instance.GetInstance<IPolicyManager>().GetPolicyDetailsScreenTabList(currentPolicy);

        var tabList = new List<CarouselItemInfo>();

        foreach (string tab in tabsList)
        {
            // Names are matched exactly and with case; an unknown name gives null and is dropped,
            // and a repeated name builds another tab, leaving the field pointing at the last one.
            var carouselItem = tab switch
            {
                "SUMMARY" => GetSummaryTab(),
                "DETAILS" => GetDetailsTab(),
                "TRANSACTIONS" => GetTransactionsTab(),
                "LOAN" => GetLoanTab(),
                "ALLOCATIONS" => GetAllocationsTab(),
                "BENEFICIARIES" => GetBeneficiariesTab(),
                "DOCUMENTS" => GetDocumentsTab(),
                _ => null
            };

            if (carouselItem != null)
            {
                tabList.Add(carouselItem);
            }
        }

        // Numbers the tabs in order and hides the separator after the last tab; with three tabs
        // the positions are 0, 1 and 2, and only positions 0 and 1 show a separator.
        tabList.ForEach(item =>
        {
            item.Position = tabList.IndexOf(item);
            item.IsTabSeparatorVisible = tabList.IndexOf(item) != tabList.Count - 1;
        });

        // The first tab is the one on screen until the carousel flips.
        currentTabScrollView = tabList.FirstOrDefault()?.ContentScrollView;

        // A single tab hides the tab strip. With no tabs the strip stays visible, the carousel
        // gets an empty list, and currentTabScrollView stays null.
        if (tabList.Count == 1)
        {
            carouselView.IsCarouselTabsHidden = true;
        }

        carouselView.ItemSource = tabList;
        carouselView.CarouselFlipped += OnCarouselFlipped;
    }

    private CarouselItemInfo GetSummaryTab()
    {
        // Every tab gets the page's BindingContext, so all tabs bind to the same view model; only
        // the summary tab raises context-menu taps.
        policySummaryTab = new() { BindingContext = BindingContext };
        policySummaryTab.ContextMenuButtonTapped += OnContextMenuButtonTapped;

        return new CarouselItemInfo
        {
            Title = "SUMMARY",
            CarouselItemTemplate = policySummaryTab,
            ContentScrollView = policySummaryTab.ContentScrollView
        };
    }

    private CarouselItemInfo GetDetailsTab()
    {
        policyDetailsTab = new() { BindingContext = BindingContext };
        policyDetailsTab.TooltipTapped += OnTooltipTapped;

        return new CarouselItemInfo
        {
            Title = "DETAILS",
            CarouselItemTemplate = policyDetailsTab,
            ContentScrollView = policyDetailsTab.ContentScrollView
        };
    }

    private CarouselItemInfo GetTransactionsTab()
    {
        policyTransactionsTab = new() { BindingContext = BindingContext };

        return new CarouselItemInfo
        {
            Title = "TRANSACTIONS",
            CarouselItemTemplate = policyTransactionsTab,
            ContentScrollView = policyTransactionsTab.ContentScrollView
        };
    }

    private CarouselItemInfo GetLoanTab()
    {
        policyLoansTab = new() { BindingContext = BindingContext };
        policyLoansTab.TooltipTapped += OnTooltipTapped;

        return new CarouselItemInfo
        {
            Title = "LOAN",
            CarouselItemTemplate = policyLoansTab,
            ContentScrollView = policyLoansTab.ContentScrollView
        };
    }

    private CarouselItemInfo GetAllocationsTab()
    {
        policyAllocationsTab = new() { BindingContext = BindingContext };
        policyAllocationsTab.TooltipTapped += OnTooltipTapped;
        // The allocations tab's date captions open the calendar labelled as start or end date.
        policyAllocationsTab.StartDateTapped += OnInterestCreditedStartDateTapped;
        policyAllocationsTab.EndDateTapped += OnInterestCreditedEndDateTapped;

        return new CarouselItemInfo
        {
            Title = "ALLOCATIONS",
            CarouselItemTemplate = policyAllocationsTab,
            ContentScrollView = policyAllocationsTab.ContentScrollView
        };
    }

    private CarouselItemInfo GetBeneficiariesTab()
    {
        policyBeneficiariesTab = new() { BindingContext = BindingContext };

        return new CarouselItemInfo
        {
            Title = "BENEFICIARIES",
            CarouselItemTemplate = policyBeneficiariesTab,
            ContentScrollView = policyBeneficiariesTab.ContentScrollView
        };
    }

    private CarouselItemInfo GetDocumentsTab()
    {
        policyDocumentsTab = new() { BindingContext = BindingContext };

        return new CarouselItemInfo
        {
            Title = "DOCUMENTS",
            CarouselItemTemplate = policyDocumentsTab,
            ContentScrollView = policyDocumentsTab.ContentScrollView
        };
    }

    /// <summary>
    /// "Start Date" is the same label that OnInterestCreditedDateSelected compares with
    /// e.Identifier to decide which view model property receives the picked date.
    /// </summary>
    void OnInterestCreditedStartDateTapped(object? sender, DateTimeEventArgs e)
    {
        if (e != null)
        {
            DisplayCalendar("Start Date", e.DateTime);
            UAEventsLogHandler.LogUAEvent(UAEventsLog.CalendarOpened, "", currentPolicy?.PolicyNumber);
        }
    }
    void OnInterestCreditedEndDateTapped(object? sender, DateTimeEventArgs e)
    {
        if (e != null)
        {
            DisplayCalendar("End Date", e.DateTime);
            UAEventsLogHandler.LogUAEvent(UAEventsLog.CalendarOpened, "", currentPolicy?.PolicyNumber);
        }
    }
    private void OnInterestCreditedDateSelected(object? sender, DateTimeEventArgs e)
    {
        if (e == null)
            return;

        string selectedDate = e.DateTime.ToDateString("dd MMM, yyyy");
        // An identifier that matches neither label changes no date, but the command below still
        // runs with the dates already stored.
        if (e.Identifier == "Start Date")
        {
            PolicyDetailsVM.InterestCreditedStartDate = selectedDate;
        }
        else if (e.Identifier == "End Date")
        {
            PolicyDetailsVM.InterestCreditedEndDate = selectedDate;
        }

        PolicyDetailsVM.InterestCreditedCommand.Execute(null);
    }

    /// <summary>
    /// The scroll view is swapped before the awaited data load, so the menu and tooltips use the
    /// new tab at once; the tab's data is then loaded by its title.
    /// </summary>
    private async void OnCarouselFlipped(object? sender, CurrentItemChangedEventArgs e)
    {
        if (e.CurrentItem is not CarouselItemInfo item)
            return;

        currentTabScrollView = item.ContentScrollView;

        await PolicyDetailsVM.PopulatePolicyTabData(item.Title);
    }

    private async void OnContextMenuButtonTapped(object? sender, EventArgs e)
    {
        if (!contextMenu.IsVisible)
        {
            if (sender is not ContextMenuButton contextMenuTapped)
                return;

            // Places the menu 250 units from the right edge, so a 400-wide screen gives an X
            // offset of 150.
            contextMenu.TranslationX = App.ScreenWidth - 250;
            // Offsets the menu by the button height and the distance the current tab has scrolled,
            // then adds a fixed 85.
            contextMenu.TranslationY = contextMenuTapped.Height - currentTabScrollView!.ScrollY + 85;
            await Task.Delay(10);
            contextMenu.IsVisible = contextMenuOverlay.IsVisible = true;

            var summaryMenuItemsCount = PolicyDetailsVM.SummaryContextMenuItemList.Count;

            // Grows the menu from 0 to 45 units per item over 250 ms; four summary items open it
            // to a height of 180.
            new Animation(f => contextMenu.HeightRequest = f,
                          0,
                          summaryMenuItemsCount * 45).Commit(contextMenu, "ContextMenu", length: 250);
        }
        else
        {
            await DismissContextMenu();
        }
    }

    private async void OnContextMenuItemSelected(object? sender, TappedEventArgs e)
    {
        // Dismissing waits about 400 ms before the view model handles the item, and the tap
        // parameter must be a string or the cast throws.
        await DismissContextMenu();

        await PolicyDetailsVM.OnContextMenuItemSelected((string)e.Parameter!);
    }

    private async void OnContextMenuOverlayTapped(object? sender, EventArgs e)
    {
        await DismissContextMenu();
    }

    private async Task DismissContextMenu()
    {
        // Collapses the menu over 250 ms; the 400 ms wait lets that finish before the menu and its
        // overlay are hidden together.
        new Animation(f => contextMenu.HeightRequest = f, contextMenu.Height, 0).Commit(contextMenu, "ContextMenu", length: 250);
        await Task.Delay(400);
        contextMenu.IsVisible = contextMenuOverlay.IsVisible = false;
    }

    private void OnTooltipTapped(object? sender, TappedEventArgs e)
    {
        // Expects a HorizontalStackLayout whose first child is the caption Label and whose second
        // child is the tooltip Image; any other layout fails these casts.
        var captionLayout = (HorizontalStackLayout)sender!;
        var propertyName = ((Label)captionLayout.Children[0]).Text.ToLower();
        // A caption containing "premium chronic care" maps to that key first; otherwise, text
        // before "rider" is kept, so "Waiver of Premium Rider Benefit" becomes "waiver of premium
        // " and then "waiver of premium" after Trim.
        propertyName = propertyName.Contains("premium chronic care") ? "premium chronic care" : propertyName.Contains("rider") ? propertyName[..propertyName.IndexOf("rider")] : propertyName;
        propertyName = propertyName.Trim();
        var tooltipDescription = GetTooltipDescription(propertyName);

        // Descriptions containing "See disclosure" are shown as white text with the phrase
        // removed, followed by a coloured "See Disclosure." span, and the command name and
        // "TOOLTIP" plus the key are passed along.
        if (tooltipDescription.Contains("See disclosure"))
        {
            var tooltipText = new FormattedString
            {
                Spans =
                {
                    PolicyDetailsVM.GetRegularTextSpan(tooltipDescription.Replace("See disclosure", ""), "#FFFFFF", 12),
                    PolicyDetailsVM.GetRegularTextSpan("See Disclosure.", "#3389A3", 12),
                }
            };

            DisplayTooltip(currentTabScrollView, (Image)captionLayout.Children[1], tooltipText, "DisplayTextPopupCommmand", "TOOLTIP" + propertyName);
        }
        else
            DisplayTooltip(currentTabScrollView, (Image)captionLayout.Children[1], tooltipDescription);
    }

    /// <summary>
    /// Two keys are answered without a policy; every other key needs the current policy and returns
    /// an empty string when there is none or nothing matches.
    /// </summary>
    private static string GetTooltipDescription(string tooltipKey)
    {
        if (tooltipKey == "emergency access option")
        {
            return "This may also be known as the Benefit Response Option.";
        }
        if (tooltipKey == "mec limit")
        {
            return "The additional amount of premium that can be paid (through the date shown) before the policy becomes a Modified Endowment Contract (MEC). " +
                       "There are unfavorable tax consequences when your policy becomes a MEC, please contact your agent for more details.";
        }

        var policy = BusinessFacade.Instance.CurrentCustomer.PolicyList.Where(item => item.IsCurrentPolicy).FirstOrDefault();

        if (policy == null)
            return string.Empty;

        // Computed before the payment mapping, so a variable universal life "current value"
        // caption reads the "current value vul" or "current value va" entry, once the plain key is
        // found in that table.
        var isCurrentValueVul = policy.IsVariableUniversalLife && tooltipKey == "current value";
        if (PaymentFrequencyList.Contains(tooltipKey))
            tooltipKey = "payment mode";

        // Tables are tried in order: life first, then annuity, then riders; a policy flagged as
        // both life and annuity uses the life table, and the riders table is checked whatever the
        // policy kind.
        if (policy.IsLife && Constants.UI.TERM_TOOLTIPS_INFO.ContainsKey(tooltipKey))
        {
            return Constants.UI.TERM_TOOLTIPS_INFO[isCurrentValueVul ? "current value vul" : tooltipKey];
        }
        else if (policy.IsAnnuity && Constants.UI.ANNUITIES_TOOLTIPS_INFO.ContainsKey(tooltipKey))
        {
            return Constants.UI.ANNUITIES_TOOLTIPS_INFO[isCurrentValueVul ? "current value va" : tooltipKey];
        }
        else if (Constants.UI.RIDERS_TOOLTIPS_INFO.ContainsKey(tooltipKey))
        {
            return Constants.UI.RIDERS_TOOLTIPS_INFO[tooltipKey];
        }

        return string.Empty;
    }
}
