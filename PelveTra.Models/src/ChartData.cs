using Microsoft.Maui.Graphics;
using SkiaSharp.Views.Maui;

namespace PelveTra.Models;

/// <summary>
/// Holds Data to display in chart
/// </summary>
public class ChartData
{
    public ChartData(decimal value, Color color)
    {
        this.Value = value;
        // Converted to a SkiaSharp colour once here so drawing code does not have to convert it on
        // every paint.
        this.Color = color.ToSKColor();
    }

    /// <summary>
    /// Read-only after construction; a new instance is needed to change a slice.
    /// </summary>
    public decimal Value { get; private set; }

    public SkiaSharp.SKColor Color { get; private set; }
}
