// Stand-in for PelveTra.Platform's GoogleAnalytics on this machine (the Android one is PelveTra/src/Platform/GoogleAnalytics.cs).
using PelveTra.Utilities;

namespace PelveTra.Platform
{
    /// <summary>
    /// Implements IGoogleAnalytics but declares no members, as on Android.
    /// </summary>
    public class GoogleAnalytics : IGoogleAnalytics
    {

    }
}
