// Stand-in for the device's network reachability check (Unity's reachability can't be had here): a network
// counts as reachable when the machine has a network connection other than loopback.
using System.Net.NetworkInformation;

namespace SysaTix.Core.Defines
{
    public static class NetworkEX
    {
        public static bool IsAlive()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
