// Stand-in for CommunityToolkit.Maui (not served here): the app-builder call that the app makes.
namespace CommunityToolkit.Maui
{
    /// <summary>
    /// Registers the toolkit with the app builder.
    /// </summary>
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// The app uses none of the toolkit's views, behaviours or converters, so there is
        /// nothing to register; the builder is handed back for chaining.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
