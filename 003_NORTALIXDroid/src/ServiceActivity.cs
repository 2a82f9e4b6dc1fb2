using System;
using NORTALIX.Droid.Natives;
using NORTALIX.Models;
using Xamarin.Forms;

namespace NORTALIX.Droid
{
    /// <summary>
    /// Raised once the location service runs, so its events can be hooked.
    /// </summary>
    public class ServiceConnectedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Starts and stops the background location service and hands it to the activity once it
    /// runs.
    /// </summary>
    public class ServiceActivity
    {
        public static ServiceActivity Current { get; } = new ServiceActivity();

        public event EventHandler<ServiceConnectedEventArgs> LocationServiceConnected;

        public LocationService LocationService { get; private set; }

        /// <summary>
        /// Asks MainActivity, through its "ServiceStarted" message, to start the service; the
        /// message goes out after the current work, once the activity listens for it.
        /// </summary>
        public static void StartLocationService()
        {
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(new ServiceMessageModel(), "ServiceStarted"));
        }

        public static void StopLocationService()
        {
            Current.LocationService?.StopSelf();
            Current.LocationService = null;
        }

        internal void OnServiceStarted(LocationService service)
        {
            LocationService = service;
            LocationServiceConnected?.Invoke(this, new ServiceConnectedEventArgs());
        }
    }
}
