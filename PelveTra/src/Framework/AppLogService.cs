#if ANDROID
using Android.Util;
#endif
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using PelveTra.Utilities;
using System;
using System.Collections.Generic;
using System.Text;
using PelveTra.Business;
using PelveTra.Models;

namespace PelveTra.Framework
{
    /// <summary>
    /// App Auditing Service
    /// </summary>
    public class AppLogService : IAppLogService
    {
        #region IAppLogService
        /// <summary>
        /// Logs message
        /// </summary>
        /// <param name="title">Title of the message</param>
        /// <param name="message">Message content</param>
        /// <param name="additionalInfo">additional info</param>
        public void LogMessage(string title, string message, Dictionary<string, string>? additionalInfo = null)
        {
            var builder = new StringBuilder();
            // Timestamp in local time, month first, for example 03-07-2025 14:05:09.
            builder.Append($"#APP LOG: {DateTime.Now:MM-dd-yyyy HH:mm:ss}");
            builder.Append($"\n{title}: {message}");

            // HasValidItem is expected to guard null and empty before enumeration.
            if (additionalInfo.HasValidItem())
            {
                foreach (var item in additionalInfo)
                {
                    builder.Append($"\n{item.Key}: {item.Value}");
                }
            }
            // Written to the standard error stream, the device log here.
            Console.Error.WriteLine(builder.ToString());
        }

        /// <summary>
        /// Logs exception
        /// </summary>
        /// <param name="exception">Exception to log</param>
        /// <param name="trackUnderUserActivity">whether track under user activity</param>

        public void LogError(Exception exception, bool trackUnderUserActivity = false)
        {
            var builder = new StringBuilder();
            builder.Append($"#APP EXCEPTION: {DateTime.Now:MM-dd-yyyy HH:mm:ss}");
            builder.Append($"\nException Message: {exception.Message}");
            // The inner message is blank when there is no inner exception; only one level is read.
            builder.Append($"\nInner Exception: {exception.InnerException?.Message}");
            builder.Append($"\nStack Trace: {exception.StackTrace}");
            Console.Error.WriteLine(builder.ToString());

            // Forwards the same three fields to the user-activity log as an Exception event.
            if (trackUnderUserActivity)
            {
                var additionalInfo = new Dictionary<string, object?>
                {
                    { "Message", exception.Message },
                    { "Inner Exception", exception.InnerException?.Message },
                    { "StackTrace", exception.StackTrace }
                };
                DependencyProvider.Instance.GetInstance<IUserActivityDataManager>().LogUAEvent(AuditUsages.Exception, "Exception", string.Empty, additionalInfo);
            }
        }
        #endregion
    }
}
