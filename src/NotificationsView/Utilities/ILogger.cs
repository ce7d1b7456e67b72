using System;

namespace NotificationsView.Utilities
{
    /// <summary>
    /// ILogger:
    /// Interface to logger function
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Callers pick the severity here; the exception overload below logs at error severity.
        /// </summary>
        void Log(Logger.LogSeverity severity, string message); // write message to log specified severity
        void Log(Exception ex, string message); // write message/exception to log with error severity
    }
}
