// Stand-in for SkiaSharp.Views.Maui.Controls (not served here): the canvas view that the app's charts draw on.
namespace SkiaSharp.Views.Maui.Controls
{
    /// <summary>
    /// A view that hands its drawing surface to PaintSurface. There is no screen here, so the
    /// surface is an offscreen SkiaSharp raster surface of the view's size; the last drawing is
    /// kept in <see cref="Snapshot"/>.
    /// </summary>
    public class SKCanvasView : View
    {
        /// <summary>
        /// Raised with the surface to draw on, whenever the view is invalidated or resized.
        /// </summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// The size of the surface in pixels (the view's size; one pixel per unit).
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// The image of the last drawing, or null before the first one.
        /// </summary>
        public SKImage Snapshot { get; private set; }

        public SKCanvasView()
        {
            SizeChanged += (s, e) => InvalidateSurface();
        }

        /// <summary>
        /// Redraws the view: raises PaintSurface on a new surface of the view's size. A view
        /// without a size has nothing to draw on, as on a phone before layout.
        /// </summary>
        public void InvalidateSurface()
        {
            int width = (int)Math.Ceiling(Width);
            int height = (int)Math.Ceiling(Height);
            if (width <= 0 || height <= 0)
                return;

            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using SKSurface surface = SKSurface.Create(info);
            if (surface is null)
                return;

            CanvasSize = new SKSize(width, height);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            surface.Canvas.Flush();
            Snapshot?.Dispose();
            Snapshot = surface.Snapshot();
        }
    }
}
