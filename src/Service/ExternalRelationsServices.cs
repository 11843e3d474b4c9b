/*
 * Forwards the platform NetworkInformation.NetworkStatusChanged notification through its own event
 * of the same delegate type, passing the sender unchanged. The subscription is made in the
 * constructor and removed only by Disconnect; the update and internet checks return constant
 * false.
 */
using Windows.Networking.Connectivity;

namespace Torrarex.Win10.StarClub.Service
{
    internal class ExternalRelationsServices : IExternalRelationsServices
    {
        public ExternalRelationsServices()
        {
            NetworkInformation.NetworkStatusChanged += OnNetworkStatusChanged;
        }

        public bool IsInternetAccesses()
        {
           return false;
        }

        public bool IsUpdateRequired()
        {
            return false;
        }

        public void Disconnect()
        {
            NetworkInformation.NetworkStatusChanged -= OnNetworkStatusChanged;
        }

        private void OnXboxLiveConnectionMessage()
        {
        }

        private void OnNetworkStatusChanged(object sender)
        {
            // With no subscribers the null-conditional call does nothing.
            NetworkStatusChanged?.Invoke(sender);
        }

        public event NetworkStatusChangedEventHandler NetworkStatusChanged;
    }
}
