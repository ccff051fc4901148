namespace PelveTra.Utilities
{
    /// <summary>
    /// Records screen views and user actions for analytics. The platform's analytics client
    /// (IGoogleAnalytics) is taken once at start; each screen and event is written to the app log.
    /// </summary>
    public static class AnalyticsService
    {
        private static IGoogleAnalytics googleAnalytics;
        private static IAppLogService logger;
        private static IAppLogService Logger => logger ??= DependencyProvider.Instance.GetInstance<IAppLogService>();

        /// <summary>
        /// Takes the platform's analytics client; called once when the app starts.
        /// </summary>
        public static void InitializeGoogleAnalytics()
        {
            googleAnalytics ??= DependencyProvider.Instance.GetInstance<IGoogleAnalytics>();
        }

        /// <summary>
        /// Records a user action, e.g. ("Tap", "Login", "Forgot password").
        /// </summary>
        public static void LogEventsToGoogleAnalytics(string action, string category, string label, int value = 0)
        {
            Logger.LogMessage("Analytics event", $"{category}: {action} ({label}, {value})");
        }

        /// <summary>
        /// Records that a screen was shown.
        /// </summary>
        public static void LogScreenToGoogleAnalytics(string screenName)
        {
            Logger.LogMessage("Analytics screen", screenName);
        }
    }
}
