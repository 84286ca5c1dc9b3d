/*
 * Reports Wi-Fi as connected only when NetworkConnectionService says a network is available and
 * then returns a wireless DNS IP address that is neither null nor IPAddress.None.
 */
using System.Net;
using System.Net.NetworkInformation;
using Talrerio.Platform.Network;

namespace ZalnoBex.MB.Utilities
{
    public static class NetworkUtility
    {
        public static bool IsWifiConnected()
        {
            if (!NetworkConnectionService.Instance.IsNetworkAvailable())
            {
                return false;
            }
            var ipAddress = NetworkConnectionService.Instance.GetDnsIpAddress(NetworkInterfaceType.Wireless80211);
            if (ipAddress == null || ipAddress.Equals(IPAddress.None))
            {
                return false;
            }
            return true;
        }
    }
}
