using System.Collections;
using System.Collections.Specialized;

namespace PelveTra.Controls;

/// <summary>
/// A bindable repeater, not a native list: one ItemTemplate instance per item of ItemSource, each
/// a direct child bound to its item, so an item view reaches the list's context (the page's view
/// model) as Parent.BindingContext. It follows changes of an observable ItemSource. When
/// IsItemSelectable is set, a tap on an item raises ItemSelected with the item as parameter.
/// </summary>
public class CustomListView : StackLayout
{
    #region Bindable properties
    public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(
        nameof(ItemSource), typeof(IEnumerable), typeof(CustomListView), null, propertyChanged: OnItemSourceChanged);

    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
        nameof(ItemTemplate), typeof(DataTemplate), typeof(CustomListView), null, propertyChanged: (b, o, n) => ((CustomListView)b).LoadItems());

    /// <summary>
    /// The space between two items.
    /// </summary>
    public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(
        nameof(ItemSpacing), typeof(double), typeof(CustomListView), 0d, propertyChanged: (b, o, n) => ((CustomListView)b).Spacing = (double)n);

    public static readonly BindableProperty IsItemSelectableProperty = BindableProperty.Create(
        nameof(IsItemSelectable), typeof(bool), typeof(CustomListView), false, propertyChanged: (b, o, n) => ((CustomListView)b).LoadItems());

    public IEnumerable ItemSource
    {
        get => (IEnumerable)GetValue(ItemSourceProperty);
        set => SetValue(ItemSourceProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public double ItemSpacing
    {
        get => (double)GetValue(ItemSpacingProperty);
        set => SetValue(ItemSpacingProperty, value);
    }

    public bool IsItemSelectable
    {
        get => (bool)GetValue(IsItemSelectableProperty);
        set => SetValue(IsItemSelectableProperty, value);
    }
    #endregion

    /// <summary>
    /// An item was tapped; the event's Parameter is the item.
    /// </summary>
    public event EventHandler<TappedEventArgs> ItemSelected;

    public CustomListView()
    {
        Spacing = ItemSpacing;
    }

    private static void OnItemSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var listView = (CustomListView)bindable;
        if (oldValue is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= listView.OnItemSourceCollectionChanged;
        if (newValue is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += listView.OnItemSourceCollectionChanged;

        listView.LoadItems();
    }

    private void OnItemSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        LoadItems();
    }

    /// <summary>
    /// Builds one item view per item, in order.
    /// </summary>
    private void LoadItems()
    {
        Children.Clear();
        if (ItemSource is null || ItemTemplate is null)
            return;

        foreach (object item in ItemSource)
        {
            View itemView = CreateItemView(item);
            if (itemView is not null)
                Children.Add(itemView);
        }
    }

    private View CreateItemView(object item)
    {
        DataTemplate template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
        object content = template?.CreateContent();
        View itemView = content as View ?? (content as ViewCell)?.View;
        if (itemView is null)
            return null;

        itemView.BindingContext = item;
        if (IsItemSelectable)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => ItemSelected?.Invoke(this, new TappedEventArgs(item));
            itemView.GestureRecognizers.Add(tap);
        }
        return itemView;
    }
}
