/*
 * Provides the Android side of ILocSettings as a Xamarin.Forms dependency. One method sends the
 * user to the location settings screen when GPS is off. The other reports the last known position
 * to a server, throttled by a timestamp kept as an application property, and stores the reported
 * coordinates and speed in Settings.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using NORTALIX.Droid.Natives;
using NORTALIX.Models;
using NORTALIX.Views.Popups;
using Plugin.CurrentActivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

[assembly: Xamarin.Forms.Dependency(typeof(NORTALIX.Droid.LocationActivity))]
namespace NORTALIX.Droid
{
    public class LocationActivity : ILocSettings
    {
        public void OpenSettings()
        {
            var context = CrossCurrentActivity.Current.Activity;
            var locationManager = (LocationManager)context.GetSystemService(Context.LocationService);
            // Only the GPS provider is checked, so network location being on does not count as
            // enabled.
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                context.StartActivity(intent);
            }
            else
                (context as Android.App.Activity).Finish();
        }

        /// <summary>
        /// Being async void, callers cannot await it or observe its errors; both catch blocks only
        /// write the message to the console.
        /// </summary>
        public async void SendLocation()
        {
            try
            {
                // The last known location is a cached fix and may be null, for example before any
                // fix exists; the method then returns without sending or touching the timestamp.
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location == null)
                {
                    return;

                }
                // A missing property is treated as DateTime.MinValue, so the first call always
                // passes the throttle check.
                var timeStamp = App.GetApplicationProperty(App.Timestamp) == null ? DateTime.MinValue : (DateTime)App.GetApplicationProperty(App.Timestamp);
                var date = DateTime.Now.AddMinutes(-2);
                // With the last send at 10:00, a call at 10:01 gives 09:59, which is not later, so
                // nothing is sent; a call at 10:03 gives 10:01 and sends.
                if (date > timeStamp)
                {
                    // The timestamp is stored before sending, so a failed send still blocks the
                    // next two minutes.
                    App.SetApplicationProperty(App.Timestamp, DateTime.Now);

                    // A missing altitude, accuracy or speed is sent as 0.
                    var gpsInfo = new GeoLocationModel
                    {
                        DriverLicense = Settings.DriverLicense,
                        TruckLicense = Settings.TruckLicense,
                        Latitude = location.Latitude,
                        Longitude = location.Longitude,
                        Altitude = location.Altitude ?? 0,
                        Accuracy = (float)(location.Accuracy ?? 0),
                        TruckSpeed = (float)(location.Speed ?? 0)
                    };
                    var locationRest = new LocationRest();
                    try
                    {
                        locationRest.SaveItemAsync(gpsInfo);
                        Settings.Latitude = location.Latitude;
                        Settings.Longitude = location.Longitude;
                        Settings.LastSpeed = location.Speed ?? 0;
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
