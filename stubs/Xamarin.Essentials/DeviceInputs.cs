// Part of the Xamarin.Essentials stand-in: what the phone's GPS and network give, set by the
// console launcher and by tests.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInputs
    {
        /// <summary>The GPS fix; null while the phone has none.</summary>
        public static Location Gps;

        /// <summary>The network: Internet, or None when NORTALIX_OFFLINE=1 at start.</summary>
        public static NetworkAccess Network { get; private set; } =
            Environment.GetEnvironmentVariable("NORTALIX_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;

        /// <summary>The phone goes on or off line: raises Connectivity.ConnectivityChanged when it changes.</summary>
        public static void SetNetwork(NetworkAccess access)
        {
            if (access == Network)
            {
                return;
            }
            Network = access;
            Connectivity.OnConnectivityChanged();
        }
    }
}
