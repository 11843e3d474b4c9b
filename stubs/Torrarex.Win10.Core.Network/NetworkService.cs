// Stand-in (a replacement written for this build) for the maker's Core network service (not to be
// had here): reports this machine's network state.
using System;
using System.Net.NetworkInformation;

namespace Torrarex.Win10.Core.Network
{
    public interface INetworkService
    {
        bool InternetAccess { get; }
        event EventHandler<object> NetworkStatusChanged;
    }

    public class NetworkService : INetworkService
    {
        public bool InternetAccess => NetworkInterface.GetIsNetworkAvailable();

        public event EventHandler<object> NetworkStatusChanged;

        public NetworkService()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => NetworkStatusChanged?.Invoke(this, e);
        }
    }
}
