/*
 * Exposes current network availability on demand plus an event for internet status changes.
 */
namespace NotificationsView
{
    public interface INetworkAvailabilityMonitor
    {
        NetworkAvailabilityMonitor.NetworkAvailability GetCurrentAvailability();

        event NetworkAvailabilityMonitor.InternetStatusChangeEventHandler InternetStatusChanged;
    }
}
