/*
 * Builds a collapsible card whose header labels, accessibility text and hidden description are
 * bound to the control's own bindable properties, with the control itself as the binding source.
 * Subclasses such as LoanBalanceAccordian fill these in from their constructors, setting Title
 * directly and binding Value to a view-model path. The open or closed state is held only in
 * descriptionLabel.IsVisible, and the header's tap handler flips it and turns the arrow to match.
 * Cards always start collapsed, and setting Description does not open one.
 */
namespace PelveTra.Controls;

/// <summary>
/// An expand/collapse card: a header with a title and a value; a tap on the header shows or hides
/// the description below it.
/// </summary>
public class SummaryAccordianTemplate : ContentView
{
    #region Bindable properties
    /// <summary>
    /// Title is shown on the left of the header and takes the remaining width.
    /// </summary>
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title), typeof(string), typeof(SummaryAccordianTemplate), string.Empty);

    /// <summary>
    /// Value is a string, so a subclass binding a number through it relies on the binding's own
    /// conversion to text.
    /// </summary>
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(
        nameof(Value), typeof(string), typeof(SummaryAccordianTemplate), string.Empty);

    /// <summary>
    /// A FormattedString lets a description mix spans of different styles; null leaves the hidden
    /// label empty.
    /// </summary>
    public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
        nameof(Description), typeof(FormattedString), typeof(SummaryAccordianTemplate), null);

    /// <summary>
    /// What a screen reader says for the header.
    /// </summary>
    public static readonly BindableProperty AccessibilityTextProperty = BindableProperty.Create(
        nameof(AccessibilityText), typeof(string), typeof(SummaryAccordianTemplate), string.Empty);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Value
    {
        get => (string)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public FormattedString Description
    {
        get => (FormattedString)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    public string AccessibilityText
    {
        get => (string)GetValue(AccessibilityTextProperty);
        set => SetValue(AccessibilityTextProperty, value);
    }
    #endregion

    /// <summary>
    /// Both are kept as fields because OnHeaderTapped changes them after construction.
    /// </summary>
    private readonly Label descriptionLabel;
    private readonly Image expandImage;

    public SummaryAccordianTemplate()
    {
        var titleLabel = new Label { VerticalOptions = LayoutOptions.Center };
        titleLabel.SetDynamicResource(StyleProperty, "LabelBaseHeadingRegularStyle");
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

        var valueLabel = new Label { VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.End };
        valueLabel.SetDynamicResource(StyleProperty, "LabelBaseHeadingBoldStyle");
        valueLabel.SetBinding(Label.TextProperty, new Binding(nameof(Value), source: this));

        expandImage = new Image { Source = "expand_collapse_blue.png", WidthRequest = 15, HeightRequest = 15, VerticalOptions = LayoutOptions.Center };

        // Title takes the Star column, while the value and the arrow size to their content, so a
        // long title wraps instead of pushing the value off the card.
        var header = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto) },
            ColumnSpacing = 10
        };
        header.Add(titleLabel, 0);
        header.Add(valueLabel, 1);
        header.Add(expandImage, 2);
        // The screen-reader description is set on the tappable header, not on the whole card.
        header.SetBinding(SemanticProperties.DescriptionProperty, new Binding(nameof(AccessibilityText), source: this));
        var tap = new TapGestureRecognizer();
        tap.Tapped += OnHeaderTapped;
        header.GestureRecognizers.Add(tap);

        // Starting hidden is what makes every card open collapsed.
        descriptionLabel = new Label { IsVisible = false };
        descriptionLabel.SetDynamicResource(StyleProperty, "LabelSubTextRegularStyle");
        descriptionLabel.SetBinding(Label.FormattedTextProperty, new Binding(nameof(Description), source: this));

        var card = new Border
        {
            Padding = new Thickness(15),
            Content = new VerticalStackLayout { Spacing = 10, Children = { header, descriptionLabel } }
        };
        card.SetDynamicResource(StyleProperty, "BorderWhiteCorner5ShadowedStyle");
        Content = card;
    }

    /// <summary>
    /// Tracing two taps: the first sets IsVisible to true and rotates the arrow to 180; the second
    /// sets it back to false and rotation to 0. The rotation is read from the new visibility, so
    /// the two cannot drift apart.
    /// </summary>
    private void OnHeaderTapped(object sender, TappedEventArgs e)
    {
        descriptionLabel.IsVisible = !descriptionLabel.IsVisible;
        expandImage.Rotation = descriptionLabel.IsVisible ? 180 : 0;
    }
}
