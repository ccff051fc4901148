/*
 * Shows a text label in a borderless pill with a corner radius of 15. The pill's background is
 * bound to FillColor, and the label's text and text colour are bound to Text and TextColor. A tap
 * anywhere on the control becomes the Tapped event rather than a command, and the listener decides
 * what to open.
 */
using Microsoft.Maui.Controls.Shapes;

namespace PelveTra.Controls;

/// <summary>
/// A filled pill with a text (such as "Actions") that opens a context menu; a tap raises Tapped
/// with this button as sender, so the menu can be placed below it.
/// </summary>
public class ContextMenuButton : ContentView
{
    #region Bindable properties
    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(
        nameof(FillColor), typeof(Color), typeof(ContextMenuButton), Colors.Transparent);

    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof(Text), typeof(string), typeof(ContextMenuButton), string.Empty);

    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
        nameof(TextColor), typeof(Color), typeof(ContextMenuButton), Colors.Black);

    public Color FillColor
    {
        get => (Color)GetValue(FillColorProperty);
        set => SetValue(FillColorProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }
    #endregion

    /// <summary>
    /// Raised on every tap; the sender is this control, not the gesture recognizer.
    /// </summary>
    public event EventHandler Tapped;

    public ContextMenuButton()
    {
        var textLabel = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        textLabel.SetDynamicResource(StyleProperty, "LabelSubTextBoldStyle");
        textLabel.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
        textLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));

        var pill = new Border
        {
            StrokeThickness = 0,
            StrokeShape = new RoundRectangle { CornerRadius = 15 },
            Padding = new Thickness(15, 5),
            Content = textLabel
        };
        // BackgroundColorProperty here is set on the Border, so FillColor fills only the rounded
        // pill and not the rectangle around it.
        pill.SetBinding(BackgroundColorProperty, new Binding(nameof(FillColor), source: this));
        Content = pill;

        var tap = new TapGestureRecognizer();
        // Re-raises the tap with this control as sender and passes the original TappedEventArgs
        // through unchanged.
        tap.Tapped += (s, e) => Tapped?.Invoke(this, e);
        GestureRecognizers.Add(tap);
    }
}
