using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Talrerio.Platform.Cloud.Utils;

namespace Talrerio.Platform.Network
{
    /// <summary>
    /// Network state for the pages: a link is up, the API server answers, and the DNS server of an
    /// interface type. NetworkAvailabilityChanged is the system's own event.
    /// </summary>
    public class NetworkConnectionService
    {
        public static NetworkConnectionService Instance { get; } = new NetworkConnectionService();

        private NetworkConnectionService() { }

        public event NetworkAvailabilityChangedEventHandler NetworkAvailabilityChanged
        {
            add { NetworkChange.NetworkAvailabilityChanged += value; }
            remove { NetworkChange.NetworkAvailabilityChanged -= value; }
        }

        public bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public bool IsInternetAvailable()
        {
            return IsNetworkAvailable() && NetWorkConnectivity.IsNetWorkConnected();
        }

        /// <summary>
        /// The first DNS server of an up interface of the given type, or null when there is none.
        /// </summary>
        public IPAddress GetDnsIpAddress(NetworkInterfaceType type)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == type && n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().DnsAddresses).FirstOrDefault();
        }
    }
}
