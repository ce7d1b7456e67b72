using System;
using System.Diagnostics;
using System.Globalization;

namespace NotificationsView.Utilities
{
    /// <summary>
    /// Logger:
    /// Writes the program's log through System.Diagnostics.Trace while logging is enabled
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// The severity of a log entry
        /// </summary>
        public enum LogSeverity
        {
            Error,
            Warning,
            Information
        }

        /// <summary>
        /// Gets or sets a value indicating whether entries are written
        /// </summary>
        public static bool IsLoggingEnabled { get; set; }

        /// <summary>
        /// Writes a message with the given severity
        /// </summary>
        /// <param name="severity">the severity of the entry</param>
        /// <param name="format">the message, or a composite format for the arguments</param>
        /// <param name="args">the arguments of the format</param>
        public static void Log(LogSeverity severity, string format, params object[] args)
        {
            Write(severity, null, format, args);
        }

        /// <summary>
        /// Writes a message and an exception with error severity
        /// </summary>
        /// <param name="ex">the exception to write</param>
        /// <param name="format">the message, or a composite format for the arguments</param>
        /// <param name="args">the arguments of the format</param>
        public static void Log(Exception ex, string format, params object[] args)
        {
            Write(LogSeverity.Error, ex, format, args);
        }

        private static void Write(LogSeverity severity, Exception ex, string format, object[] args)
        {
            if (IsLoggingEnabled)
            {
                var message = (args == null || args.Length == 0) ? format : string.Format(CultureInfo.InvariantCulture, format, args);
                Trace.WriteLine(ex == null ? message : message + ": " + ex, severity.ToString());
            }
        }
    }
}
