// Stand-in for SkiaSharp.Views.Maui (not served here): the arguments of SKCanvasView.PaintSurface.
namespace SkiaSharp.Views.Maui
{
    /// <summary>
    /// The surface to draw on and its size and format.
    /// </summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}
