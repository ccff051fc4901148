using PelveTra.Models;

namespace PelveTra.Controls;

/// <summary>
/// A strip of tabs over a carousel of their contents. Each CarouselItemInfo gives a tab (Title,
/// TabContentCount, separator) and its content (CarouselItemTemplate). A tap on a tab brings its
/// content in; each time the current item changes, CarouselFlipped is raised with it, the first
/// time for the first item once the items are set.
/// </summary>
public class TabbedCarouselView : ContentView
{
    #region Bindable properties
    public static readonly BindableProperty CarouselTabHeightProperty = BindableProperty.Create(
        nameof(CarouselTabHeight), typeof(double), typeof(TabbedCarouselView), 50d);

    public static readonly BindableProperty ContentVerticalOptionsProperty = BindableProperty.Create(
        nameof(ContentVerticalOptions), typeof(LayoutOptions), typeof(TabbedCarouselView), LayoutOptions.Fill);

    public static readonly BindableProperty IsCarouselTabsHiddenProperty = BindableProperty.Create(
        nameof(IsCarouselTabsHidden), typeof(bool), typeof(TabbedCarouselView), false);

    /// <summary>
    /// The width that the tabs share; the screen width when not set.
    /// </summary>
    public static readonly BindableProperty AvailableTabWidthProperty = BindableProperty.Create(
        nameof(AvailableTabWidth), typeof(double), typeof(TabbedCarouselView), 0d, propertyChanged: (b, o, n) => ((TabbedCarouselView)b).SetTabWidths());

    public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(
        nameof(ItemSource), typeof(List<CarouselItemInfo>), typeof(TabbedCarouselView), null, propertyChanged: (b, o, n) => ((TabbedCarouselView)b).LoadItems());

    public double CarouselTabHeight
    {
        get => (double)GetValue(CarouselTabHeightProperty);
        set => SetValue(CarouselTabHeightProperty, value);
    }

    public LayoutOptions ContentVerticalOptions
    {
        get => (LayoutOptions)GetValue(ContentVerticalOptionsProperty);
        set => SetValue(ContentVerticalOptionsProperty, value);
    }

    public bool IsCarouselTabsHidden
    {
        get => (bool)GetValue(IsCarouselTabsHiddenProperty);
        set => SetValue(IsCarouselTabsHiddenProperty, value);
    }

    public double AvailableTabWidth
    {
        get => (double)GetValue(AvailableTabWidthProperty);
        set => SetValue(AvailableTabWidthProperty, value);
    }

    public List<CarouselItemInfo> ItemSource
    {
        get => (List<CarouselItemInfo>)GetValue(ItemSourceProperty);
        set => SetValue(ItemSourceProperty, value);
    }
    #endregion

    /// <summary>
    /// The current item changed; CurrentItem is the CarouselItemInfo now shown.
    /// </summary>
    public event EventHandler<CurrentItemChangedEventArgs> CarouselFlipped;

    private readonly HorizontalStackLayout tabStrip;
    private readonly ContentView itemContent;

    /// <summary>
    /// Keeps the current item; its CurrentItemChanged is what CarouselFlipped passes on.
    /// </summary>
    private readonly CarouselView carousel;

    public TabbedCarouselView()
    {
        tabStrip = new HorizontalStackLayout();
        tabStrip.SetBinding(HeightRequestProperty, new Binding(nameof(CarouselTabHeight), source: this));
        tabStrip.SetBinding(IsVisibleProperty, new Binding(nameof(IsCarouselTabsHidden), source: this, converter: new Converters.InverseBooleanConverter()));

        itemContent = new ContentView();
        itemContent.SetBinding(VerticalOptionsProperty, new Binding(nameof(ContentVerticalOptions), source: this));

        carousel = new CarouselView();
        carousel.CurrentItemChanged += (s, e) => CarouselFlipped?.Invoke(this, e);

        var grid = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }
        };
        grid.Add(tabStrip, 0, 0);
        grid.Add(itemContent, 0, 1);
        Content = grid;
    }

    /// <summary>
    /// Builds the tabs and shows the first item; the first flip is raised once the caller has
    /// finished setting up, as a carousel reports its first item after it is laid out.
    /// </summary>
    private void LoadItems()
    {
        tabStrip.Children.Clear();
        List<CarouselItemInfo> items = ItemSource;
        carousel.ItemsSource = items;
        if (items is null || items.Count == 0)
        {
            itemContent.Content = null;
            return;
        }

        foreach (CarouselItemInfo item in items)
        {
            tabStrip.Children.Add(CreateTab(item));
        }
        SetTabWidths();

        CarouselItemInfo firstItem = items[0];
        ShowItem(firstItem);
        if (Dispatcher is { } dispatcher)
            dispatcher.Dispatch(() => carousel.CurrentItem = firstItem);
        else
            carousel.CurrentItem = firstItem;
    }

    private View CreateTab(CarouselItemInfo item)
    {
        var titleLabel = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        titleLabel.SetDynamicResource(StyleProperty, "LabelSubTextBoldStyle");
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(CarouselItemInfo.Title)));

        var countLabel = new Label { HorizontalOptions = LayoutOptions.Center };
        countLabel.SetDynamicResource(StyleProperty, "LabelSubTextRegularStyle");
        countLabel.SetBinding(Label.TextProperty, new Binding(nameof(CarouselItemInfo.TabContentCount)));
        countLabel.SetBinding(IsVisibleProperty, new Binding(nameof(CarouselItemInfo.TabContentCount), converter: new Converters.StringToBooleanConverter()));

        var selectedLine = new BoxView { HeightRequest = 3, VerticalOptions = LayoutOptions.End };
        selectedLine.SetDynamicResource(BoxView.ColorProperty, "PRIMARY_GREEN");
        selectedLine.SetBinding(IsVisibleProperty, new Binding(nameof(CarouselItemInfo.IsSelected)));

        var separator = new BoxView { WidthRequest = 1, HorizontalOptions = LayoutOptions.End, IsVisible = item.IsTabSeparatorVisible };
        separator.SetDynamicResource(BoxView.ColorProperty, "SILVER");

        var tab = new Grid { BindingContext = item };
        tab.SetBinding(WidthRequestProperty, new Binding(nameof(CarouselItemInfo.TabWidth)));
        tab.SetBinding(SemanticProperties.DescriptionProperty, new Binding(nameof(CarouselItemInfo.AcessibilityHelpText)));
        tab.Add(new VerticalStackLayout { VerticalOptions = LayoutOptions.Center, Children = { titleLabel, countLabel } });
        tab.Add(selectedLine);
        tab.Add(separator);

        var tap = new TapGestureRecognizer();
        tap.Tapped += (s, e) => OnTabTapped(item);
        tab.GestureRecognizers.Add(tap);
        return tab;
    }

    private void OnTabTapped(CarouselItemInfo item)
    {
        ShowItem(item);
        carousel.CurrentItem = item;
    }

    /// <summary>
    /// Marks the item's tab as selected and brings in its content.
    /// </summary>
    private void ShowItem(CarouselItemInfo item)
    {
        foreach (CarouselItemInfo each in ItemSource)
        {
            each.IsSelected = each == item;
        }
        itemContent.Content = item.CarouselItemTemplate;
    }

    private void SetTabWidths()
    {
        List<CarouselItemInfo> items = ItemSource;
        if (items is null || items.Count == 0)
            return;

        double availableWidth = AvailableTabWidth > 0 ? AvailableTabWidth : App.ScreenWidth;
        foreach (CarouselItemInfo item in items)
        {
            item.TabWidth = availableWidth / items.Count;
        }
    }
}
