/*
 * Declares logging of one metric event, returning a boolean result.
 */
namespace NotificationsView
{
    public interface IUserMetricsAgent
    {
        bool LogEvent(MetricEvent eventDetails);
    }
}
