using System;
using System.Collections.Generic;
using NotificationsView.Model.Messaging;
using NotificationsView.Utilities;
using EvritraMetricElement = Evritra.MetricCollectionSDK.eVarElement;

namespace NotificationsView
{
    /// <summary>
    /// Static class that produces valid, generic MetricEvent instances for any callers
    /// </summary>
    public static class MetricEventFactory
    {
        /// <summary>
        /// Constructs and returns a new instance of the MetricEvent class with an eventId and eventVariables relating to the current Application State.
        /// </summary>
        /// <param name="appStatus">The current state the app is in, Constants.Metrics.AppStatus.Variable.Opened or Constants.Metrics.AppStatus.Variable.Closed</param>
        /// <returns></returns>
        public static MetricEvent CreateAppStatusEvent(string appStatus)
        {
            // Invalid input is logged and yields MetricEvent.GetEmpty() instead of throwing.
            var result = MetricEvent.GetEmpty();
            // A status that is only whitespace counts as missing.
            if (string.IsNullOrWhiteSpace(appStatus))
            {
                Logger.Log(Logger.LogSeverity.Error, "MetricEvent CreateAppStatusEvent argument null");
            }
            else
            {
                result = new MetricEvent(eventId: Constants.Metrics.AppStatus.EventId,
                                         eventVariables: new List<EvritraMetricElement>{
                                                                    new EvritraMetricElement(Constants.Metrics.AppStatus.Variable.Id,appStatus),
                                         });
            }

            return result;
        }

        /// <summary>
        /// Constructs and returns a new instance of the MetricEvent class with an eventId and eventVariables relating to the Metrics Enablement.
        /// </summary>
        /// <param name="status">The current state of Metrics Analytics, Constants.Metrics.MetricsEnablement.Variable.Enabled or Constants.Metrics.MetricsEnablement.Variable.Disabled</param>
        /// <returns></returns>
        public static MetricEvent CreateMetricsEnabledEvent(string status) 
        {
            var result = MetricEvent.GetEmpty();
            if (string.IsNullOrWhiteSpace(status))
            {
                Logger.Log(Logger.LogSeverity.Error, "MetricEvent CreateMetricsEnabledEvent argument null");
            }
            else
            {
                result = new MetricEvent(eventId: Constants.Metrics.MetricsEnablement.EventId,
                                         eventVariables: new List<EvritraMetricElement>{
                                                                    new EvritraMetricElement(Constants.Metrics.MetricsEnablement.Variable.Id,status)});
            }

            return result;
        }

        /// <summary>
        /// Constructs and returns a new instance of the MetricEvent class based on the properties of a EvritraMessage instance
        /// </summary>        
        /// <param name="messageStatus">The current state the message is currently in.</param>
        /// <param name="message">The ExtendedEvritraMessage instance to represent this metric</param>
        /// <returns>A valid instance of MetricEvent which can be used to log a SiteCatalyst event</returns>
        public static MetricEvent CreateMessageActionEvent(string messageStatus, ExtendedEvritraMessage message, int messagePosition)
        {
            var result = MetricEvent.GetEmpty();
            // All four checks must pass. A message whose expiration is DateTime.MinValue is
            // rejected, not reported.
            if (string.IsNullOrWhiteSpace(messageStatus) ||
                message == null ||
                message.Id == null ||
                message.FormattedDateExpired == DateTime.MinValue)
            {
                Logger.Log(Logger.LogSeverity.Error, "MetricEvent CreateMessageActionEvent argument null");
            }
            else
            {
                // Each variable id from Constants.Metrics.MessageAction.Variables is paired with
                // its value. Status is sent alongside the message details.
                result = new MetricEvent(eventId: Constants.Metrics.MessageAction.EventId,
                                         eventVariables: new List<EvritraMetricElement>{
                                                                    new EvritraMetricElement(Constants.Metrics.MessageAction.Variables.ID, message.Id.ToString()),
                                                                    new EvritraMetricElement(Constants.Metrics.MessageAction.Variables.Publisher, (message.Publisher ?? "unknown")),
                                                                    new EvritraMetricElement(Constants.Metrics.MessageAction.Variables.Priority, message.Priority.ToString()),
                                                                    new EvritraMetricElement(Constants.Metrics.MessageAction.Variables.Position, messagePosition.ToString()),
                                                                    new EvritraMetricElement(Constants.Metrics.MessageAction.Variables.ExpirationDate, message.FormattedDateExpired.ToString()),
                                                                    new EvritraMetricElement(Constants.Metrics.MessageAction.Variables.CollectedTime, DateTime.Now.ToUniversalTime().ToString("HH:mm")), 
                                                                    new EvritraMetricElement(Constants.Metrics.MessageAction.Variables.Status, messageStatus)});
            }

            return result;
        }
    }
}
