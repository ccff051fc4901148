// Stand-in for SkiaSharp.Views.Maui (not served here): the MAUI colour conversion that the app calls.
using Microsoft.Maui.Graphics;

namespace SkiaSharp.Views.Maui
{
    public static class ColorExtensions
    {
        /// <summary>Converts a MAUI colour to a SkiaSharp colour.</summary>
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255), (byte)(color.Alpha * 255));
    }
}
