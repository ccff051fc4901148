/*
 * Declares GoogleAnalytics as an IGoogleAnalytics implementation whose body defines no members.
 */
using Android.Content;
using PelveTra.Business;
using PelveTra.Utilities;

namespace PelveTra.Platform
{
    public class GoogleAnalytics : IGoogleAnalytics
    {

    }
}
