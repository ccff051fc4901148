/*
 * Builds a single-line input row: a BorderlessEntry that fills the remaining width, then a percent
 * label, an accepted tick and an info icon, each in an auto-sized column and shown only while its
 * bool property is true. The row is handed, together with this control, to a TitledFieldFrame,
 * which then receives each new ErrorText through ShowError. The entry's text, placeholder,
 * password mode, keyboard, return type, autofill type and alignment are bound to this control's
 * properties. The inner entry's events are re-raised as this control's events, so pages can listen
 * without reaching into TextEntry.
 */
using PelveTra.Models;

namespace PelveTra.Controls;

/// <summary>
/// A titled text field: the title above a borderless entry with an underline, an error text in
/// red below it, and on the right a "%" suffix, an accepted tick and an info icon when asked for.
/// </summary>
public class CustomEntry : ContentView
{
    #region Bindable properties
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title), typeof(string), typeof(CustomEntry), string.Empty);

    /// <summary>
    /// Bound to the inner entry, which shows it while EntryText is empty.
    /// </summary>
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
        nameof(Placeholder), typeof(string), typeof(CustomEntry), string.Empty);

    /// <summary>
    /// The text of the entry; binds two-way by default.
    /// </summary>
    public static readonly BindableProperty EntryTextProperty = BindableProperty.Create(
        nameof(EntryText), typeof(string), typeof(CustomEntry), string.Empty, BindingMode.TwoWay);

    /// <summary>
    /// Shown in red below the underline, which turns red too, while it is not empty. Binds two-way
    /// by default, so that a view clearing it as the user types keeps the view model's next error.
    /// </summary>
    public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(
        nameof(ErrorText), typeof(string), typeof(CustomEntry), string.Empty, BindingMode.TwoWay, propertyChanged: OnErrorTextChanged);

    /// <summary>
    /// Shows the tick image at the right of the row; the control never sets this itself, so the
    /// page decides when the text counts as accepted.
    /// </summary>
    public static readonly BindableProperty IsEntryAcceptedProperty = BindableProperty.Create(
        nameof(IsEntryAccepted), typeof(bool), typeof(CustomEntry), false);

    /// <summary>
    /// Shows the info icon, whose taps raise TooltipTapped.
    /// </summary>
    public static readonly BindableProperty IsInfoAvailableProperty = BindableProperty.Create(
        nameof(IsInfoAvailable), typeof(bool), typeof(CustomEntry), false);

    public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
        nameof(IsPassword), typeof(bool), typeof(CustomEntry), false);

    /// <summary>
    /// Shows a "%" after the text; it changes only the display, not EntryText.
    /// </summary>
    public static readonly BindableProperty IsPercentageProperty = BindableProperty.Create(
        nameof(IsPercentage), typeof(bool), typeof(CustomEntry), false);

    public static readonly BindableProperty KeyboardReturnTypeProperty = BindableProperty.Create(
        nameof(KeyboardReturnType), typeof(ReturnType), typeof(CustomEntry), ReturnType.Default);

    /// <summary>
    /// Passed on to the inner entry's InputView.Keyboard, for example Keyboard.Numeric for a
    /// percentage.
    /// </summary>
    public static readonly BindableProperty KeyboardTypeProperty = BindableProperty.Create(
        nameof(KeyboardType), typeof(Keyboard), typeof(CustomEntry), Keyboard.Default);

    /// <summary>
    /// Bound to the AutofillTypeProperty of BorderlessEntry, so the entry's autofill type comes
    /// from here; the default is None.
    /// </summary>
    public static readonly BindableProperty AutofillEntryTypeProperty = BindableProperty.Create(
        nameof(AutofillEntryType), typeof(AutofillContentType), typeof(CustomEntry), AutofillContentType.None);

    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(
        nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CustomEntry), TextAlignment.Start);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public string EntryText
    {
        get => (string)GetValue(EntryTextProperty);
        set => SetValue(EntryTextProperty, value);
    }

    public string ErrorText
    {
        get => (string)GetValue(ErrorTextProperty);
        set => SetValue(ErrorTextProperty, value);
    }

    public bool IsEntryAccepted
    {
        get => (bool)GetValue(IsEntryAcceptedProperty);
        set => SetValue(IsEntryAcceptedProperty, value);
    }

    public bool IsInfoAvailable
    {
        get => (bool)GetValue(IsInfoAvailableProperty);
        set => SetValue(IsInfoAvailableProperty, value);
    }

    public bool IsPassword
    {
        get => (bool)GetValue(IsPasswordProperty);
        set => SetValue(IsPasswordProperty, value);
    }

    public bool IsPercentage
    {
        get => (bool)GetValue(IsPercentageProperty);
        set => SetValue(IsPercentageProperty, value);
    }

    public ReturnType KeyboardReturnType
    {
        get => (ReturnType)GetValue(KeyboardReturnTypeProperty);
        set => SetValue(KeyboardReturnTypeProperty, value);
    }

    public Keyboard KeyboardType
    {
        get => (Keyboard)GetValue(KeyboardTypeProperty);
        set => SetValue(KeyboardTypeProperty, value);
    }

    public AutofillContentType AutofillEntryType
    {
        get => (AutofillContentType)GetValue(AutofillEntryTypeProperty);
        set => SetValue(AutofillEntryTypeProperty, value);
    }

    public TextAlignment HorizontalTextAlignment
    {
        get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
        set => SetValue(HorizontalTextAlignmentProperty, value);
    }
    #endregion

    #region Events
    /// <summary>
    /// The text changed; the sender is this CustomEntry.
    /// </summary>
    public event EventHandler<TextChangedEventArgs> CustomEntryTextChanged;

    public event EventHandler<FocusEventArgs> CustomEntryFocused;

    public event EventHandler<FocusEventArgs> CustomEntryUnfocused;

    /// <summary>
    /// The info icon was tapped; the sender is the icon (an Image), so a tooltip can be placed at it.
    /// </summary>
    public event EventHandler<TappedEventArgs> TooltipTapped;

    /// <summary>
    /// The return key of the keyboard was pressed.
    /// </summary>
    public event EventHandler KeypadReturnKeyTapped;
    #endregion

    /// <summary>
    /// Kept so that OnErrorTextChanged can hand each new error to it; it is set once, in the
    /// constructor.
    /// </summary>
    private readonly TitledFieldFrame frame;

    /// <summary>
    /// The inner entry, e.g. to give it the focus.
    /// </summary>
    public BorderlessEntry TextEntry { get; }

    public CustomEntry()
    {
        TextEntry = new BorderlessEntry();
        // Two-way in both directions: text typed into the inner entry is written to EntryText, and
        // from there, through its default two-way mode, to whatever the page bound.
        TextEntry.SetBinding(Entry.TextProperty, new Binding(nameof(EntryText), BindingMode.TwoWay, source: this));
        TextEntry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
        TextEntry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
        TextEntry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(KeyboardReturnType), source: this));
        TextEntry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(KeyboardType), source: this));
        TextEntry.SetBinding(BorderlessEntry.AutofillTypeProperty, new Binding(nameof(AutofillEntryType), source: this));
        TextEntry.SetBinding(Entry.HorizontalTextAlignmentProperty, new Binding(nameof(HorizontalTextAlignment), source: this));
        // Each inner event is re-raised with this control as sender, so a handler can cast the
        // sender to CustomEntry; the return-key event drops its arguments and sends
        // EventArgs.Empty.
        TextEntry.EntryTextChanged += (s, e) => CustomEntryTextChanged?.Invoke(this, e);
        TextEntry.EntryFocused += (s, e) => CustomEntryFocused?.Invoke(this, e);
        TextEntry.EntryUnfocused += (s, e) => CustomEntryUnfocused?.Invoke(this, e);
        TextEntry.EntryCompleted += (s, e) => KeypadReturnKeyTapped?.Invoke(this, EventArgs.Empty);

        var percentageLabel = new Label { Text = "%", VerticalOptions = LayoutOptions.Center };
        percentageLabel.SetDynamicResource(StyleProperty, "LabelBaseHeadingRegularStyle");
        percentageLabel.SetBinding(IsVisibleProperty, new Binding(nameof(IsPercentage), source: this));

        // The tick and the info icon are both fixed at 20 by 20 and centred vertically on the
        // text.
        var acceptedImage = new Image { Source = "tick_white_green.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
        acceptedImage.SetBinding(IsVisibleProperty, new Binding(nameof(IsEntryAccepted), source: this));

        var infoImage = new Image { Source = "info.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
        infoImage.SetBinding(IsVisibleProperty, new Binding(nameof(IsInfoAvailable), source: this));
        var infoTap = new TapGestureRecognizer();
        // The handler captures infoImage in the closure, so the image can be sent as the sender
        // instead of the recognizer.
        infoTap.Tapped += (s, e) => TooltipTapped?.Invoke(infoImage, e);
        infoImage.GestureRecognizers.Add(infoTap);

        // The Star column gives the entry all the width left over by the three Auto columns, which
        // size to their content; the columns are 5 units apart.
        var entryRow = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto) },
            ColumnSpacing = 5
        };
        entryRow.Add(TextEntry, 0);
        entryRow.Add(percentageLabel, 1);
        entryRow.Add(acceptedImage, 2);
        entryRow.Add(infoImage, 3);

        // Created last, once the row holds all of its parts, and given this control together with
        // the row.
        frame = new TitledFieldFrame(this, entryRow);
    }

    /// <summary>
    /// Runs on every change of ErrorText, including a change back to empty; a value that is not a
    /// string reaches ShowError as null.
    /// </summary>
    private static void OnErrorTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CustomEntry)bindable).frame.ShowError(newValue as string);
    }
}
