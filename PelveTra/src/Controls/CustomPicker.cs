/*
 * Wraps a platform Picker in a TitledFieldFrame, so it gets the same title label, underline and
 * error text as the other framed inputs. The inner picker's title, items and selection are bound
 * to this control's own bindable properties, so page bindings reach it only through them. An arrow
 * image sits in an auto-sized column to the right of the picker. The frame owns the visible
 * layout, and ErrorText changes reach it through OnErrorTextChanged.
 */
using System.Collections;

namespace PelveTra.Controls;

/// <summary>
/// A titled picker with an underline and an error text, styled like CustomEntry. Choosing an item
/// sets SelectedItem (two-way) and raises ItemSelected.
/// </summary>
public class CustomPicker : ContentView
{
    #region Bindable properties
    /// <summary>
    /// Title feeds two places: the inner Picker's Title and, through TitledFieldFrame's "Title"
    /// binding, the label above the input.
    /// </summary>
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title), typeof(string), typeof(CustomPicker), string.Empty);

    public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(
        nameof(ItemSource), typeof(IList), typeof(CustomPicker), null);

    /// <summary>
    /// TwoWay is the default mode here, and the inner binding is TwoWay as well, so a choice made
    /// in the picker flows back out to the page's binding.
    /// </summary>
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
        nameof(SelectedItem), typeof(object), typeof(CustomPicker), null, BindingMode.TwoWay);

    /// <summary>
    /// Shown in red below the underline, which turns red too, while it is not empty.
    /// </summary>
    public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(
        nameof(ErrorText), typeof(string), typeof(CustomPicker), string.Empty, propertyChanged: OnErrorTextChanged);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public IList ItemSource
    {
        get => (IList)GetValue(ItemSourceProperty);
        set => SetValue(ItemSourceProperty, value);
    }

    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public string ErrorText
    {
        get => (string)GetValue(ErrorTextProperty);
        set => SetValue(ErrorTextProperty, value);
    }
    #endregion

    /// <summary>
    /// An item was chosen.
    /// </summary>
    public event EventHandler ItemSelected;

    /// <summary>
    /// Kept so the static ErrorText callback can reach ShowError on this instance.
    /// </summary>
    private readonly TitledFieldFrame frame;

    public CustomPicker()
    {
        var picker = new Picker();
        picker.SetBinding(Picker.TitleProperty, new Binding(nameof(Title), source: this));
        picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ItemSource), source: this));
        picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(SelectedItem), BindingMode.TwoWay, source: this));
        picker.SelectedIndexChanged += (s, e) => ItemSelected?.Invoke(this, EventArgs.Empty);

        var arrow = new Image { Source = "droparrow_icon.png", WidthRequest = 15, HeightRequest = 15, VerticalOptions = LayoutOptions.Center };
        var pickerRow = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        pickerRow.Add(picker, 0);
        pickerRow.Add(arrow, 1);

        // The frame's constructor sets this view's Content, so pickerRow must be complete before
        // this call.
        frame = new TitledFieldFrame(this, pickerRow);
    }

    /// <summary>
    /// Property-changed callbacks are static and receive the instance as bindable. A non-string
    /// newValue becomes null, which ShowError treats as no error.
    /// </summary>
    private static void OnErrorTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CustomPicker)bindable).frame.ShowError(newValue as string);
    }
}
