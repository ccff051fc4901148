namespace PelveTra.Utilities
{
    /// <summary>
    /// The platform's analytics client, supplied by PelveTra.Platform. The app calls no member of
    /// it; AnalyticsService records the events.
    /// </summary>
    public interface IGoogleAnalytics
    {
    }
}
