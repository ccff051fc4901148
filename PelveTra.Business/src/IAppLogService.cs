namespace PelveTra.Utilities
{
    /// <summary>
    /// Logs messages and exceptions of the app (implemented by Framework/AppLogService.cs).
    /// </summary>
    public interface IAppLogService
    {
        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="title">Title of the message</param>
        /// <param name="message">Message content</param>
        /// <param name="additionalInfo">additional info</param>
        void LogMessage(string title, string message, Dictionary<string, string>? additionalInfo = null);

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="exception">Exception to log</param>
        /// <param name="trackUnderUserActivity">whether to log it in the user activity too</param>
        void LogError(Exception exception, bool trackUnderUserActivity = false);
    }
}
