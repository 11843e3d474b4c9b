/*
 * Reports internet access and update need, raises network status changes, and can disconnect.
 */
using Windows.Networking.Connectivity;

namespace Torrarex.Win10.StarClub.Service
{
	public interface IExternalRelationsServices
	{
		bool IsInternetAccesses();
		bool IsUpdateRequired();
		event NetworkStatusChangedEventHandler NetworkStatusChanged;
		void Disconnect();
	}
}
