/*
 * Draws a label centred inside a borderless Border whose corner radius is half its side, which
 * makes the Border a circle. The label's text and colour and the Border's background are bound to
 * this control's own properties. The size and shape are instead set in code by SetDiameter
 * whenever Diameter changes.
 */
using Microsoft.Maui.Controls.Shapes;

namespace PelveTra.Controls;

/// <summary>
/// A round badge of the given diameter and fill colour with a short text, such as a count.
/// </summary>
public class CircularTextCell : ContentView
{
    #region Bindable properties
    public static readonly BindableProperty CellTextProperty = BindableProperty.Create(
        nameof(CellText), typeof(string), typeof(CircularTextCell), string.Empty);

    /// <summary>
    /// Only Diameter has a change callback, because the size and the corner radius must be
    /// recomputed together; the other properties reach the inner views through bindings.
    /// </summary>
    public static readonly BindableProperty DiameterProperty = BindableProperty.Create(
        nameof(Diameter), typeof(double), typeof(CircularTextCell), 24d, propertyChanged: (b, o, n) => ((CircularTextCell)b).SetDiameter());

    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(
        nameof(FillColor), typeof(Color), typeof(CircularTextCell), Colors.Transparent);

    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
        nameof(TextColor), typeof(Color), typeof(CircularTextCell), Colors.Black);

    public string CellText
    {
        get => (string)GetValue(CellTextProperty);
        set => SetValue(CellTextProperty, value);
    }

    public double Diameter
    {
        get => (double)GetValue(DiameterProperty);
        set => SetValue(DiameterProperty, value);
    }

    public Color FillColor
    {
        get => (Color)GetValue(FillColorProperty);
        set => SetValue(FillColorProperty, value);
    }

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }
    #endregion

    private readonly Border circle;

    public CircularTextCell()
    {
        var textLabel = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        // These bindings use this control as their source, so they work whatever BindingContext
        // the badge inherits.
        textLabel.SetBinding(Label.TextProperty, new Binding(nameof(CellText), source: this));
        textLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));

        circle = new Border { StrokeThickness = 0, Padding = 0, Content = textLabel };
        circle.SetBinding(BackgroundColorProperty, new Binding(nameof(FillColor), source: this));
        Content = circle;
        // The change callback does not run for a default value, so the default of 24 is applied
        // here, once the Border exists.
        SetDiameter();
    }

    private void SetDiameter()
    {
        circle.WidthRequest = circle.HeightRequest = Diameter;
        // Half the diameter turns the square into a circle: Diameter 24 gives a 24 by 24 Border
        // with a corner radius of 12.
        circle.StrokeShape = new RoundRectangle { CornerRadius = Diameter / 2 };
    }
}
