/*
 * Draws a half-ring gauge: a grey track across the top half of a circle and, over it, an arc in
 * ProgressColor covering the ProgressValue fraction of that half. Changing either property does
 * not redraw here; callers use ReloadCanvas to repaint after updating the values.
 */
using SkiaSharp.Views.Maui;

namespace PelveTra.Controls;

public class SemiCircularChart : ContentView
{
    public static readonly BindableProperty ProgressValueProperty =
       BindableProperty.Create(nameof(ProgressValue), typeof(double), typeof(SemiCircularChart), defaultBindingMode: BindingMode.TwoWay);

    public double ProgressValue
    {
        get => (double)GetValue(ProgressValueProperty);
        set => SetValue(ProgressValueProperty, value);
    }

    public static readonly BindableProperty ProgressColorProperty =
        BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(SemiCircularChart), defaultBindingMode: BindingMode.TwoWay);

    public Color ProgressColor
    {
        get => (Color)GetValue(ProgressColorProperty);
        set => SetValue(ProgressColorProperty, value);
    }

    private readonly SkiaSharp.Views.Maui.Controls.SKCanvasView canvasView;

    public SemiCircularChart()
    {
        canvasView = new SkiaSharp.Views.Maui.Controls.SKCanvasView();
        canvasView.PaintSurface += OnCanvasViewPaintSurface;
        Content = canvasView;
    }

    private void OnCanvasViewPaintSurface(object? sender, SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs args)
    {
        // Nothing is drawn while no color has been set.
        if (ProgressColor is null) { return; }

        SkiaSharp.SKImageInfo info = args.Info;
        SkiaSharp.SKSurface surface = args.Surface;
        SkiaSharp.SKCanvas canvas = surface.Canvas;

        canvas.Clear();
        var widthRatio = info.Width / (float)((SkiaSharp.Views.Maui.Controls.SKCanvasView)sender!).Width;

        // The radius keeps a fixed 35-pixel margin inside the smaller half-dimension, independent
        // of the stroke width.
        float radius = Math.Min(info.Width / 2, info.Height / 2) - 35;
        SkiaSharp.SKPoint center = new(info.Width / 2, info.Height / 2);
        SkiaSharp.SKRect rect = new(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);

        using SkiaSharp.SKPaint pathPaint = new();
        pathPaint.Color = Color.FromArgb("#CBCFD4").ToSKColor();
        pathPaint.Style = SkiaSharp.SKPaintStyle.Stroke;
        pathPaint.StrokeWidth = 16 * widthRatio;
        using SkiaSharp.SKPath path = new();
        // SkiaSharp angles run clockwise from the right, so starting at -180 (the left) and
        // sweeping 180 traces the upper half.
        path.ArcTo(rect, -180, 180, true);

        using SkiaSharp.SKPaint progressPaint = new();
        progressPaint.Color = ProgressColor.ToSKColor();
        progressPaint.Style = SkiaSharp.SKPaintStyle.Stroke;
        progressPaint.StrokeWidth = 16 * widthRatio;
        using SkiaSharp.SKPath progressPath = new();
        // ProgressValue is a fraction: 0.5 sweeps 90 degrees and stops at the top, 1 fills the
        // whole track.
        progressPath.ArcTo(rect, -180, 180 * (float)ProgressValue, true);

        canvas.Save();
        canvas.DrawPath(path, pathPaint);
        // The track is drawn first so that the progress arc lies over it.
        canvas.DrawPath(progressPath, progressPaint);
        canvas.Restore();
    }

    public void ReloadCanvas()
    {
        canvasView.InvalidateSurface();
    }
}
