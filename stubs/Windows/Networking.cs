// Stand-in for the UWP type Windows.Networking.Connectivity.NetworkInformation: its status event,
// raised when this machine's network availability changes.
using System.Net.NetworkInformation;

namespace Windows.Networking.Connectivity
{
    public delegate void NetworkStatusChangedEventHandler(object sender);

    public static class NetworkInformation
    {
        public static event NetworkStatusChangedEventHandler NetworkStatusChanged;

        static NetworkInformation()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => NetworkStatusChanged?.Invoke(null);
        }
    }
}
