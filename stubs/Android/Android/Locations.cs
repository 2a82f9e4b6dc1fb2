// Stand-in for Android.Locations of Mono.Android: the GPS gives the position that the device's
// inputs hold (Xamarin.Essentials.DeviceInputs.Gps, set by the launcher), checked every interval.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.OS;
using Android.StandIn;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public float Speed { get; set; }
        public long Time { get; set; }
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(Location location)
        {
            Location = location;
        }

        public Location Location { get; }
    }

    public class ProviderDisabledEventArgs : EventArgs
    {
        public ProviderDisabledEventArgs(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
    }

    public class ProviderEnabledEventArgs : EventArgs
    {
        public ProviderEnabledEventArgs(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(string provider, Availability status, Bundle extras)
        {
            Provider = provider;
            Status = status;
            Extras = extras;
        }

        public string Provider { get; }
        public Availability Status { get; }
        public Bundle Extras { get; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Instance = new LocationManager();

        readonly Dictionary<ILocationListener, Timer> listeners = new Dictionary<ILocationListener, Timer>();

        /// <summary>
        /// This is true for gps alone, whatever the settings, whereas Android reports each provider
        /// as switched on or off on the device.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider;

        public Location GetLastKnownLocation(string provider)
        {
            var gps = Xamarin.Essentials.DeviceInputs.Gps;
            if (gps == null)
                return null;
            return new Location(provider)
            {
                Latitude = gps.Latitude,
                Longitude = gps.Longitude,
                Altitude = gps.Altitude ?? 0,
                Accuracy = (float)(gps.Accuracy ?? 0),
                Speed = (float)(gps.Speed ?? 0),
                Time = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            };
        }

        /// <summary>
        /// The listener hears of each new position on the UI thread, checked every minTime
        /// milliseconds (at least one second).
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            RemoveUpdates(listener);
            Location last = null;
            // minDistance is ignored and positions are polled, with only a change of latitude or
            // longitude passed on; Android also skips fixes nearer than minDistance to the last
            // one.
            var period = TimeSpan.FromMilliseconds(Math.Max(1000, minTime));
            var timer = new Timer(_ =>
            {
                var now = GetLastKnownLocation(provider);
                if (now != null && (last == null || now.Latitude != last.Latitude || now.Longitude != last.Longitude))
                {
                    last = now;
                    UiThread.Post(() => listener.OnLocationChanged(now));
                }
            }, null, TimeSpan.Zero, period);
            lock (listeners)
                listeners[listener] = timer;
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (listeners)
            {
                if (listeners.TryGetValue(listener, out var timer))
                {
                    timer.Dispose();
                    listeners.Remove(listener);
                }
            }
        }
    }
}
