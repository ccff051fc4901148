/*
 * Extends Label rather than wrapping one. The link style comes from a dynamic resource, the text
 * is underlined, and one tap recognizer routes every tap through OnLinkTapped. There IsDisabled is
 * checked first, then Tapped is raised, then Command runs if it accepts the parameter.
 */
namespace PelveTra.Controls;

/// <summary>
/// A hyperlink text. A tap raises Tapped and runs Command with CommandParameter, unless the link
/// is disabled, in which case it is dimmed and ignores taps.
/// </summary>
public class CustomLink : Label
{
    #region Bindable properties
    /// <summary>
    /// The change callback copies the size into FontSize; the default of 14 never triggers it, so
    /// the constructor copies that value once.
    /// </summary>
    public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(
        nameof(TextSize), typeof(double), typeof(CustomLink), 14d, propertyChanged: (b, o, n) => ((CustomLink)b).FontSize = (double)n);

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), typeof(System.Windows.Input.ICommand), typeof(CustomLink), null);

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        nameof(CommandParameter), typeof(object), typeof(CustomLink), null);

    /// <summary>
    /// Changes only the opacity (0.5 when disabled, 1 otherwise); taps are ignored by the check in
    /// OnLinkTapped.
    /// </summary>
    public static readonly BindableProperty IsDisabledProperty = BindableProperty.Create(
        nameof(IsDisabled), typeof(bool), typeof(CustomLink), false, propertyChanged: (b, o, n) => ((CustomLink)b).Opacity = (bool)n ? 0.5 : 1);

    public double TextSize
    {
        get => (double)GetValue(TextSizeProperty);
        set => SetValue(TextSizeProperty, value);
    }

    public System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public bool IsDisabled
    {
        get => (bool)GetValue(IsDisabledProperty);
        set => SetValue(IsDisabledProperty, value);
    }
    #endregion

    /// <summary>
    /// The link was tapped (not raised while disabled).
    /// </summary>
    public event EventHandler Tapped;

    public CustomLink()
    {
        SetDynamicResource(StyleProperty, "LabelBaseHeadingRegularHyperLinkStyle");
        // A FontSize set locally takes precedence over a FontSize setter in the style, so TextSize
        // decides the size.
        FontSize = TextSize;
        TextDecorations = TextDecorations.Underline;

        var tap = new TapGestureRecognizer();
        tap.Tapped += OnLinkTapped;
        GestureRecognizers.Add(tap);
    }

    private void OnLinkTapped(object sender, TappedEventArgs e)
    {
        if (IsDisabled)
            return;

        Tapped?.Invoke(this, e);
        // With a null Command the expression is null, which is not true, so nothing runs;
        // otherwise CanExecute gates Execute with the same parameter.
        if (Command?.CanExecute(CommandParameter) == true)
        {
            Command.Execute(CommandParameter);
        }
    }
}
