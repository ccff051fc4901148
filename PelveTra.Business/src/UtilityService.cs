using System.Globalization;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Facts of the device that the user activity log records.
    /// </summary>
    public static class UtilityService
    {
        /// <summary>
        /// Gets the two-letter country (region) code of the device, e.g. "US".
        /// </summary>
        public static string GetDeviceCountry()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        /// <summary>
        /// Gets the two-letter language code of the device, e.g. "en".
        /// </summary>
        public static string GetDeviceLanguage()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }
}
