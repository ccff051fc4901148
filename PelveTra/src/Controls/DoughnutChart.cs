/*
 * Draws a ring chart with SkiaSharp: each ChartData entry becomes an arc whose sweep is its share
 * of the summed values, laid clockwise from the top in list order. Assigning ChartData invalidates
 * the canvas so the paint handler redraws. Stroke is given in view units and scaled to pixels at
 * paint time.
 */
using PelveTra.Models;

namespace PelveTra.Controls;

public class DoughnutChart : ContentView
{
    public static readonly BindableProperty StrokeProperty =
        BindableProperty.Create(nameof(Stroke), typeof(int), typeof(DoughnutChart), 16, defaultBindingMode: BindingMode.TwoWay);

    public int Stroke
    {
        get => (int)GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public static readonly BindableProperty ChartDataProperty =
        BindableProperty.Create(nameof(ChartData), typeof(List<ChartData>), typeof(DoughnutChart), defaultBindingMode: BindingMode.TwoWay);

    public List<ChartData>? ChartData
    {
        get => (List<ChartData>?)GetValue(ChartDataProperty);
        set => SetValue(ChartDataProperty, value);
    }

    public DoughnutChart()
    {
        var canvasView = new SkiaSharp.Views.Maui.Controls.SKCanvasView();
        canvasView.PaintSurface += OnCanvasViewPaintSurface;
        Content = canvasView;
    }

    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == ChartDataProperty.PropertyName)
        {
            ((SkiaSharp.Views.Maui.Controls.SKCanvasView)Content).InvalidateSurface();
        }
    }

    private void OnCanvasViewPaintSurface(object? sender, SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs args)
    {
        if (ChartData == null) { return; }

        SkiaSharp.SKImageInfo info = args.Info;
        SkiaSharp.SKSurface surface = args.Surface;
        SkiaSharp.SKCanvas canvas = surface.Canvas;

        canvas.Clear();
        // Pixels per view unit, so the stroke keeps its view width on dense screens; e.g. 600 px
        // over a 300-wide view gives 2, turning a Stroke of 16 into 32 px.
        var widthRatio = info.Width / (float)((SkiaSharp.Views.Maui.Controls.SKCanvasView)sender!).Width;
        var strokeWidth = widthRatio * Stroke;

        float startAngle = -90;

        // Inset by half the stroke so the ring's outer edge meets the canvas edge instead of being
        // clipped.
        float radius = Math.Min(info.Width / 2, info.Height / 2) - strokeWidth / 2;
        SkiaSharp.SKPoint center = new((float)(info.Width / 2), (float)(info.Height / 2));
        SkiaSharp.SKRect rect = new(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
        var totalValues = ChartData.Sum(item => item.Value);

        ChartData.ForEach(item =>
        {
            // Share of 360 degrees, e.g. values 1 and 3 give 90 and 270; an all-zero total yields
            // zero sweeps instead of dividing by zero.
            float sweepAngle = totalValues != decimal.Zero ? (float)(360 * item.Value / totalValues) : 0;

            using SkiaSharp.SKPath path = new();
            using SkiaSharp.SKPaint paint = new();

            path.ArcTo(rect, startAngle, sweepAngle, true);
            paint.Style = SkiaSharp.SKPaintStyle.Stroke;
            paint.StrokeWidth = strokeWidth;
            paint.Color = item.Color;

            canvas.Save();
            canvas.DrawPath(path, paint);
            canvas.Restore();

            // The next arc starts where this one ended, so the arcs follow one another around the
            // ring without gaps.
            startAngle += sweepAngle;
        });
    }

}
