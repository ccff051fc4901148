// Stand-in for SkiaSharp.Views.Maui.Controls.Hosting (not served here): the app-builder call that the app makes.
namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    /// <summary>
    /// Registers SkiaSharp's views with the app builder.
    /// </summary>
    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// SKCanvasView draws offscreen and needs no platform handler, so there is nothing to
        /// register; the builder is handed back for chaining.
        /// </summary>
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
