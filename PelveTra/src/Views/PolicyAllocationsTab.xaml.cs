/*
 * Builds the allocations tab entirely in code. It shows an investment summary with a doughnut
 * chart and totals, a next interest crediting date, an interest-credited section with start and
 * end date pickers, a list of fund cards and a change-allocations link. Every binding resolves
 * against the inherited BindingContext. Taps on the tooltip caption and the date pickers are
 * re-raised as this tab's public events, so the host can place tooltips and calendars over
 * ContentScrollView. Value labels and skeleton placeholders swap on IsAllocationsLoading.
 */
namespace PelveTra.Views;

using System.Diagnostics.CodeAnalysis;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using PelveTra.Controls;
using PelveTra.Models;

public partial class PolicyAllocationsTab : ContentView
{
    /// <summary>
    /// Assigned only in InitializeComponent; the MemberNotNull attribute there lets the constructor
    /// satisfy nullability without initialising these fields.
    /// </summary>
    private ScrollView scrollView;
    private CustomListView fundInfoList;

    /// <summary>
    /// Both date events are raised with this tab as sender rather than the picker, carrying the
    /// picker's DateTimeEventArgs unchanged.
    /// </summary>
    public event EventHandler<DateTimeEventArgs>? StartDateTapped;
    public event EventHandler<DateTimeEventArgs>? EndDateTapped;

    /// <summary>
    /// Raised when "Accumulated Value" is tapped; the sender is the HorizontalStackLayout holding
    /// the caption Label and the info Image.
    /// </summary>
    public event EventHandler<TappedEventArgs>? TooltipTapped;

    /// <summary>
    /// Gets the scroll view of the tab, so the host can place tooltips and calendars over it.
    /// </summary>
    public ScrollView ContentScrollView => this.scrollView;

    public PolicyAllocationsTab()
    {
        // Must run before ContentScrollView is read, since scrollView is created here.
        this.InitializeComponent();
    }

    /// <summary>
    /// Builds the whole tree in code; every binding path resolves against the BindingContext
    /// inherited from the host, so this view works only under a view model exposing those names.
    /// </summary>
    [MemberNotNull(nameof(scrollView), nameof(fundInfoList))]
    private void InitializeComponent()
    {
        var inverseBoolean = (IValueConverter?)FindResource("InverseBoolean");
        var baseHeadingBoldStyle = (Style?)FindResource("LabelBaseHeadingBoldStyle");
        var headingBoldStyle = (Style?)FindResource("LabelHeadingBoldStyle");
        var baseHeadingBigRegularStyle = (Style?)FindResource("LabelBaseHeadingBigRegularStyle");
        var bigHeadingBoldStyle = (Style?)FindResource("LabelBigHeadingBoldStyle");
        var subTextStyle = (Style?)FindResource("LabelSubTextRegularStyle");
        var separatorStyle = (Style?)FindResource("HorizontalSeparatorThickGrayStyle");
        var hyperLinkStyle = (Style?)FindResource("LabelRegularHyperLinkTealBlueStyle");

        // Investment summary
        var summaryGrid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
            ColumnSpacing = 30,
            RowSpacing = 20,
        };

        var summaryTitle = new Label { Style = baseHeadingBoldStyle, Text = "My Investment Summary" };
        Grid.SetRow(summaryTitle, 0);
        Grid.SetColumnSpan(summaryTitle, 2);
        summaryGrid.Children.Add(summaryTitle);

        var chart = new DoughnutChart { HeightRequest = 150, WidthRequest = 150 };
        Grid.SetRow(chart, 1);
        Grid.SetColumn(chart, 0);
        chart.SetBinding(DoughnutChart.ChartDataProperty, new Binding("AllocationsChartData"));
        summaryGrid.Children.Add(chart);

        var chartTotal = new Label
        {
            Style = headingBoldStyle,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        Grid.SetRow(chartTotal, 1);
        Grid.SetColumn(chartTotal, 0);
        chartTotal.SetBinding(Label.TextProperty, new Binding("TotalCash"));
        summaryGrid.Children.Add(chartTotal);

        var totalStack = new StackLayout
        {
            Padding = new Thickness(0),
            Spacing = 0,
            VerticalOptions = LayoutOptions.Center,
        };
        Grid.SetRow(totalStack, 1);
        Grid.SetColumn(totalStack, 1);
        AutomationProperties.SetIsInAccessibleTree(totalStack, true);

        var totalLabel = new Label { FontSize = 22, Style = baseHeadingBigRegularStyle };
        totalLabel.SetBinding(Label.TextProperty, new Binding("TotalCash"));
        totalStack.Children.Add(totalLabel);

        var accumulatedValueStack = new HorizontalStackLayout { Padding = new Thickness(0), Spacing = 5 };
        var tooltipTap = new TapGestureRecognizer();
        tooltipTap.Tapped += this.OnTooltipTapped;
        accumulatedValueStack.GestureRecognizers.Add(tooltipTap);
        accumulatedValueStack.Children.Add(new Label
        {
            Style = subTextStyle,
            Text = "Accumulated Value",
            VerticalOptions = LayoutOptions.Center,
        });

        var infoImage = new Image
        {
            Source = ImageSource.FromFile("info.png"),
            Margin = new Thickness(0, -2, 0, 0),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        infoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAnnuity", converter: inverseBoolean));
        accumulatedValueStack.Children.Add(infoImage);

        totalStack.Children.Add(accumulatedValueStack);
        summaryGrid.Children.Add(totalStack);

        var summaryStack = new StackLayout
        {
            BackgroundColor = Colors.White,
            Padding = new Thickness(20, 15),
            Spacing = 0,
        };
        summaryStack.Children.Add(summaryGrid);

        // Next interest crediting date
        var nextDateSeparator = new BoxView { Style = separatorStyle, Margin = new Thickness(-20, 15) };
        nextDateSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNextInterestCreditedDateVisible"));
        summaryStack.Children.Add(nextDateSeparator);

        var nextDateStack = new StackLayout { Padding = new Thickness(0), Spacing = 0 };
        nextDateStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNextInterestCreditedDateVisible"));

        var nextDateLabel = new Label { Style = baseHeadingBoldStyle };
        nextDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllocationsLoading", converter: inverseBoolean));
        nextDateLabel.SetBinding(Label.TextProperty, new Binding("NextInterestCreditedDate"));
        nextDateStack.Children.Add(nextDateLabel);

        nextDateStack.Children.Add(CreateSkeletonLoader(20, 100));
        nextDateStack.Children.Add(new Label { Style = subTextStyle, Text = "Next interest crediting date" });
        summaryStack.Children.Add(nextDateStack);

        // Interest credited
        var interestSeparator = new BoxView { Style = separatorStyle, Margin = new Thickness(-20, 15) };
        interestSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInterestCreditedAvailable"));
        summaryStack.Children.Add(interestSeparator);

        var interestGrid = new Grid
        {
            Padding = new Thickness(0, 10, 0, 0),
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) },
            ColumnSpacing = 15,
            RowSpacing = 15,
        };
        interestGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInterestCreditedAvailable"));

        var startDatePicker = new CustomDatePicker();
        Grid.SetRow(startDatePicker, 0);
        Grid.SetColumn(startDatePicker, 0);
        startDatePicker.SetBinding(CustomDatePicker.SelectedDateProperty, new Binding("InterestCreditedStartDate"));
        startDatePicker.SetValue(CustomDatePicker.TitleProperty, "Start Date");
        startDatePicker.DatePickerTapped += this.OnStartDateTapped;
        interestGrid.Children.Add(startDatePicker);

        var endDatePicker = new CustomDatePicker();
        Grid.SetRow(endDatePicker, 0);
        Grid.SetColumn(endDatePicker, 1);
        endDatePicker.SetValue(CustomDatePicker.TitleProperty, "End Date");
        endDatePicker.SetBinding(CustomDatePicker.SelectedDateProperty, new Binding("InterestCreditedEndDate"));
        endDatePicker.DatePickerTapped += this.OnEndDateTapped;
        interestGrid.Children.Add(endDatePicker);

        var weightedAverageStack = new StackLayout { Padding = new Thickness(0), Spacing = 0 };
        Grid.SetRow(weightedAverageStack, 1);
        weightedAverageStack.SetBinding(Grid.ColumnProperty, new Binding("WeightedAverageCreditColumn"));
        weightedAverageStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWeightedAverageCreditVisible"));

        var weightedAverageLabel = new Label { FontSize = 22, Style = bigHeadingBoldStyle };
        weightedAverageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllocationsLoading", converter: inverseBoolean));
        weightedAverageLabel.SetBinding(Label.TextProperty, new Binding("WeightedAverageCredit"));
        weightedAverageStack.Children.Add(weightedAverageLabel);
        weightedAverageStack.Children.Add(CreateSkeletonLoader(30, 80));
        weightedAverageStack.Children.Add(new Label { Style = subTextStyle, Text = "Index Strategies" });
        weightedAverageStack.Children.Add(new Label { Style = subTextStyle, Text = "Weighted Average Credit" });
        interestGrid.Children.Add(weightedAverageStack);

        var interestEarnedStack = new StackLayout { Padding = new Thickness(0), Spacing = 0 };
        Grid.SetRow(interestEarnedStack, 1);
        interestEarnedStack.SetBinding(Grid.ColumnProperty, new Binding("InterestEarnedColumn"));
        interestEarnedStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWeightedAverageCreditVisible"));
        AutomationProperties.SetIsInAccessibleTree(interestEarnedStack, true);

        var interestEarnedLabel = new Label { FontSize = 22, Style = bigHeadingBoldStyle };
        interestEarnedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllocationsLoading", converter: inverseBoolean));
        interestEarnedLabel.SetBinding(Label.TextProperty, new Binding("InterestEarned"));
        interestEarnedStack.Children.Add(interestEarnedLabel);
        interestEarnedStack.Children.Add(CreateSkeletonLoader(30, 120));
        interestEarnedStack.Children.Add(new Label { Style = subTextStyle, Text = "Interest Earned" });
        interestGrid.Children.Add(interestEarnedStack);

        var centeredInterestStack = new StackLayout
        {
            Padding = new Thickness(0),
            Spacing = 0,
            HorizontalOptions = LayoutOptions.Center,
        };
        Grid.SetRow(centeredInterestStack, 1);
        Grid.SetColumnSpan(centeredInterestStack, 2);
        centeredInterestStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWeightedAverageCreditVisible", converter: inverseBoolean));

        var centeredInnerStack = new StackLayout { Padding = new Thickness(0), Spacing = 0 };
        var centeredInterestLabel = new Label { FontSize = 22, Style = bigHeadingBoldStyle };
        centeredInterestLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllocationsLoading", converter: inverseBoolean));
        centeredInterestLabel.SetBinding(Label.TextProperty, new Binding("InterestEarned"));
        centeredInnerStack.Children.Add(centeredInterestLabel);
        centeredInnerStack.Children.Add(CreateSkeletonLoader(30, 120));
        centeredInnerStack.Children.Add(new Label { Style = subTextStyle, Text = "Interest Earned" });
        centeredInterestStack.Children.Add(centeredInnerStack);
        interestGrid.Children.Add(centeredInterestStack);

        var disclosureLabel = new Label
        {
            Style = subTextStyle,
            Text = "Does not include Basic or Fixed Strategy Interest Earned",
        };
        Grid.SetRow(disclosureLabel, 2);
        Grid.SetColumnSpan(disclosureLabel, 2);
        disclosureLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowIndexStrategyDisclosure"));
        interestGrid.Children.Add(disclosureLabel);

        summaryStack.Children.Add(interestGrid);

        var rootStack = new StackLayout
        {
            BackgroundColor = (Color?)FindResource("BACKGROUND_GRAY"),
            Padding = new Thickness(10, 15),
            Spacing = 10,
        };
        rootStack.Children.Add(summaryStack);

        // Fund allocations
        this.fundInfoList = new CustomListView { ItemSpacing = 10 };
        this.fundInfoList.SetBinding(CustomListView.ItemSourceProperty, new Binding("FundInfoList"));
        this.fundInfoList.SetValue(CustomListView.ItemTemplateProperty, new DataTemplate(this.LoadFundInfoTemplate));
        rootStack.Children.Add(this.fundInfoList);

        // Change allocations link
        var changeAllocationsLabel = new Label
        {
            BackgroundColor = Colors.White,
            Style = hyperLinkStyle,
            Text = "Change Strategy Allocations",
            Padding = new Thickness(20, 15),
            HorizontalOptions = LayoutOptions.Fill,
        };
        changeAllocationsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanChangeAllocations"));
        var changeAllocationsTap = new TapGestureRecognizer();
        changeAllocationsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ChangeAllocationsCommand"));
        changeAllocationsLabel.GestureRecognizers.Add(changeAllocationsTap);
        rootStack.Children.Add(changeAllocationsLabel);

        this.scrollView = new ScrollView
        {
            IsClippedToBounds = true,
            Padding = new Thickness(0),
            Content = rootStack,
        };

        this.Content = this.scrollView;
    }

    /// <summary>
    /// Placeholder shows only while IsAllocationsLoading is true; callers pair it with a label
    /// bound to the inverse, so exactly one of the two is visible.
    /// </summary>
    private static SkeletonLoader CreateSkeletonLoader(double height, double width)
    {
        var loader = new SkeletonLoader();
        // IsAnimating and IsVisible share one flag, so the animation stops exactly when the
        // placeholder hides.
        loader.SetBinding(SkeletonLoader.IsAnimatingProperty, new Binding("IsAllocationsLoading"));
        loader.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllocationsLoading"));
        // Size comes from the caller; CreateSkeletonLoader(30, 120) gives a placeholder 30 high
        // and 120 wide.
        loader.SetValue(SkeletonLoader.PlaceholderHeightProperty, height);
        loader.SetValue(SkeletonLoader.PlaceholderWidthProperty, width);
        return loader;
    }

    /// <summary>
    /// Returns null when there is no running application or the key is absent, leaving the style or
    /// color unset instead of throwing.
    /// </summary>
    private static object? FindResource(string key)
    {
        // Looks only in the application-level dictionary, not in this view's own Resources.
        return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value)
            ? value
            : null;
    }

    private void OnTooltipTapped(object? sender, TappedEventArgs e)
    {
        // The original sender is kept, unlike the date events, so the host receives the tapped
        // caption stack.
        this.TooltipTapped?.Invoke(sender, e);
    }

    /// <summary>
    /// Forwards the tap with the date shown in the picker, so the host opens its calendar on it.
    /// </summary>
    private void OnStartDateTapped(object? sender, DateTimeEventArgs e)
    {
        this.StartDateTapped?.Invoke(this, e);
    }

    private void OnEndDateTapped(object? sender, DateTimeEventArgs e)
    {
        this.EndDateTapped?.Invoke(this, e);
    }

    /// <summary>
    /// Builds one fund card of FundInfoList; its bindings resolve against the FundAllocationInfo
    /// item (colour mark, name, value, current and requested allocation).
    /// </summary>
    private object LoadFundInfoTemplate()
    {
        // Columns are a 5-wide colour strip, a star column for name, description and current
        // allocation, and an auto column for value and future allocation; the rows hold name and
        // value, then description, then both allocations.
        var card = new Grid
        {
            BackgroundColor = Colors.White,
            Padding = new Thickness(0, 0, 20, 0),
            ColumnDefinitions = { new ColumnDefinition(new GridLength(5)), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
            ColumnSpacing = 15,
            RowSpacing = 5,
        };
        // The binding path is used as spelled; screen readers announce the whole card under that
        // one name.
        card.SetBinding(AutomationProperties.NameProperty, new Binding("AccessbilityFundStack"));

        var identifier = new BoxView();
        // Spanning all three rows makes the colour strip run the full height of the card.
        Grid.SetRowSpan(identifier, 3);
        identifier.SetBinding(BoxView.ColorProperty, new Binding("IdentifierColor"));
        card.Children.Add(identifier);

        var fundName = new Label { Style = (Style?)FindResource("LabelBaseHeadingBoldStyle"), Margin = new Thickness(0, 15, 0, 0) };
        Grid.SetColumn(fundName, 1);
        fundName.SetBinding(Label.TextProperty, new Binding("FundName"));
        card.Children.Add(fundName);

        var fundValue = new Label { Style = (Style?)FindResource("LabelBaseHeadingBoldStyle"), Margin = new Thickness(0, 15, 0, 0) };
        Grid.SetColumn(fundValue, 2);
        fundValue.SetBinding(Label.TextProperty, new Binding("FundValue"));
        card.Children.Add(fundValue);

        var fundDescription = new Label { Style = (Style?)FindResource("LabelSubTextRegularStyle") };
        Grid.SetRow(fundDescription, 1);
        Grid.SetColumn(fundDescription, 1);
        // Spanning columns 1 and 2 lets the description use the width under the value too.
        Grid.SetColumnSpan(fundDescription, 2);
        fundDescription.SetBinding(Label.TextProperty, new Binding("FundDescription"));
        card.Children.Add(fundDescription);

        var allocation = new Label { Style = (Style?)FindResource("LabelSubTextRegularCharcoalStyle"), Margin = new Thickness(0, 0, 0, 15) };
        Grid.SetRow(allocation, 2);
        Grid.SetColumn(allocation, 1);
        // The stringFormat wraps the raw number, so a FundAllocation of 25 shows as "Current
        // Allocation 25%".
        allocation.SetBinding(Label.TextProperty, new Binding("FundAllocation", stringFormat: "Current Allocation {0}%"));
        card.Children.Add(allocation);

        var requested = new Label { Style = (Style?)FindResource("LabelSubTextRegularCharcoalStyle"), Margin = new Thickness(0, 0, 0, 15) };
        Grid.SetRow(requested, 2);
        Grid.SetColumn(requested, 2);
        requested.SetBinding(Label.TextProperty, new Binding("RequestedAllocation", stringFormat: "Future {0}%"));
        card.Children.Add(requested);

        // The DataTemplate calls this once per item, so each card is a separate tree bound to its
        // own FundAllocationInfo.
        return card;
    }
}
