/*
 * Tracks network availability through one lazily created instance. Construction subscribes to
 * NetworkChange.NetworkAvailabilityChanged, and each change re-queries the current state and
 * passes it to InternetStatusChanged listeners. GetCurrentAvailability can also be called directly
 * for a one-off check.
 */
using System;
using System.Net.NetworkInformation;
using NotificationsView.Utilities;

namespace NotificationsView
{
    public class NetworkAvailabilityMonitor : INetworkAvailabilityMonitor
    {
        public enum NetworkAvailability
        {
            /// <summary>
            /// Returned when the availability query throws.
            /// </summary>
            Unknown             = 0,    //Untracked events, might be paired with a Unavailable event for resiliency
            Available           = 1,    //Available - PersistantNotifications Server Service running on Machine
            Unavailabile        = 2     //Unavailable - No network
        }

        public delegate void InternetStatusChangeEventHandler(NetworkAvailability availability);

        public event InternetStatusChangeEventHandler InternetStatusChanged;

        private static NetworkAvailabilityMonitor _instance;

        public static NetworkAvailabilityMonitor GetInstance()
        {
            if (_instance == null)
            {
                _instance = new NetworkAvailabilityMonitor();
            }

            return _instance;
        }

        private NetworkAvailabilityMonitor()
        {
            RegisterMonitor();
        }

        private void RegisterMonitor()
        {
            // This is a static event, and this class never removes the handler, so the instance
            // stays subscribed for the life of the process.
            NetworkChange.NetworkAvailabilityChanged += NetworkInformation_NetworkStatusChanged;
        }

        private void NetworkInformation_NetworkStatusChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // The event args are ignored; the state is read again so listeners get the same answer
            // GetCurrentAvailability gives.
            var currentAvailability = GetCurrentAvailability();
            // Copying the event to a local before the null check keeps a listener removed on
            // another thread from causing a call through null.
            var handler = InternetStatusChanged;
            if (handler != null)
            {
                handler(currentAvailability);
            }
        }

        public NetworkAvailability GetCurrentAvailability()
        {
            NetworkAvailability availability = NetworkAvailability.Unknown;
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    availability = NetworkAvailability.Available;
                }
                else
                {
                    availability = NetworkAvailability.Unavailabile;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to get current network availability");
            }

            return availability;
        }       
    }
}
