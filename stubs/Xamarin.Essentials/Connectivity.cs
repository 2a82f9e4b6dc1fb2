// Stands in for Xamarin.Essentials.Connectivity of the Xamarin.Essentials package. The phone is
// on the cellular network while DeviceInputs.Network is Internet; it has no WiFi.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public enum ConnectionProfile
    {
        Cellular,
        WiFi
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        internal ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = profiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess
        {
            get { return DeviceInputs.Network; }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            // Gives only Cellular while online and nothing offline, unlike Xamarin.Essentials,
            // which reports the device's actual connection profiles, such as WiFi.
            get { return DeviceInputs.Network == NetworkAccess.Internet ? new[] { ConnectionProfile.Cellular } : new ConnectionProfile[0]; }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void OnConnectivityChanged()
        {
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }
    }
}
