/*
 * Runs as an Android foreground service that listens to the GPS provider. The first start command
 * registers the listener and hands the service to ServiceActivity.Current, which raises
 * LocationServiceConnected so others can hook the four events. Each listener callback from Android
 * is passed on as the matching event, and destroying the service unregisters the listener.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;

namespace NORTALIX.Droid.Natives
{
    /// <summary>
    /// A foreground service that follows the GPS and passes its changes on as events.
    /// </summary>
    [Service]
    public class LocationService : Service, ILocationListener
    {
        const int NOTIFICATION_ID = 102;
        /// <summary>
        /// In milliseconds: ask for fixes no more often than every 10 seconds.
        /// </summary>
        const long MinTime = 10000;
        /// <summary>
        /// In metres: a fix closer than 10 m to the last one is not reported.
        /// </summary>
        const float MinDistance = 10;

        LocationManager locationManager;

        public event EventHandler<LocationChangedEventArgs> LocationChanged;
        public event EventHandler<ProviderDisabledEventArgs> ProviderDisabled;
        public event EventHandler<ProviderEnabledEventArgs> ProviderEnabled;
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A service started with StartForegroundService must call StartForeground soon.
            var notification = new AndroidX.Core.App.NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                .SetContentTitle("DRIVE ID")
                .SetContentText("Location tracking")
                .Build();
            StartForeground(NOTIFICATION_ID, notification);

            // Every StartService call delivers another OnStartCommand. The guard keeps a second
            // call from registering the listener twice or announcing the service again.
            if (locationManager == null)
            {
                locationManager = (LocationManager)GetSystemService(Context.LocationService);
                locationManager.RequestLocationUpdates(LocationManager.GpsProvider, MinTime, MinDistance, this);
                // This must follow the request for updates, so that handlers hooked on the
                // connected event are in place before fixes arrive.
                ServiceActivity.Current.OnServiceStarted(this);
            }
            // Sticky asks Android to recreate the service after killing it. The intent then comes
            // as null, which this method never reads.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            // The null check covers a service destroyed before any start command set the manager.
            locationManager?.RemoveUpdates(this);
            base.OnDestroy();
        }

        public void OnLocationChanged(Location location)
        {
            // With no handler attached, the fix is dropped and no copy is kept.
            LocationChanged?.Invoke(this, new LocationChangedEventArgs(location));
        }

        public void OnProviderDisabled(string provider)
        {
            ProviderDisabled?.Invoke(this, new ProviderDisabledEventArgs(provider));
        }

        public void OnProviderEnabled(string provider)
        {
            ProviderEnabled?.Invoke(this, new ProviderEnabledEventArgs(provider));
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(provider, status, extras));
        }
    }
}
