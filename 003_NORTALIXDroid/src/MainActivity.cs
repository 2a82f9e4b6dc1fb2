/*
 * Launcher activity that hosts the Xamarin.Forms app. It fixes the font scale, initializes the
 * popup, Essentials, Forms, current-activity and barcode plugins, then loads App with a callback
 * that saves signature images. Runtime permissions are requested one after another, location
 * first, then storage and camera, each later step driven from OnRequestPermissionsResult. It also
 * attaches location handlers when the location service connects, creates the notification channel,
 * and starts the native LocationService when a "ServiceStarted" message arrives. Messages from the
 * signature popup switch the screen between landscape and portrait.
 */
#region

using System;
using System.IO;
using System.Net.Http;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using NORTALIX.Droid.Natives;
using NORTALIX.Models;
using NORTALIX.Views;
using Google.Android.Material.Snackbar;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Android.Gms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

#endregion

namespace NORTALIX.Droid
{
    [Activity(Label = "DRIVE ID",
        Icon = "@drawable/app_icon",
        Theme = "@style/MainTheme",
        MainLauncher = true,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize |
                               global::Android.Content.PM.ConfigChanges.Orientation,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Request codes tell the permission results apart in OnRequestPermissionsResult; they only
        /// need to be distinct from each other.
        /// </summary>
        static readonly int RC_REQUEST_LOCATION_PERMISSION = 1000;
        static readonly int RC_REQUIRED_WRITE_EXTERNAL_STORAGE = 1100;
        static readonly int RC_REQUIRED_CAMERA = 1200;

        /// <summary>
        /// Fine, coarse and background location are requested together under
        /// RC_REQUEST_LOCATION_PERMISSION.
        /// </summary>
        static readonly string[] REQUIRED_PERMISSIONS = new[]
        {
            Android.Manifest.Permission.AccessFineLocation,
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessBackgroundLocation
        };

        static readonly string[] REQUIRED_WRITE_EXTERNAL_STORAGE = new[]
        {
                Android.Manifest.Permission.WriteExternalStorage
        };

        static readonly string[] REQUIRED_CAMERA = new[]
        {
                Android.Manifest.Permission.Camera
        };

        /// <summary>
        /// Notifications must name this same id to appear in the channel created by
        /// CreateNotificationChannel on Android 8 and later.
        /// </summary>
        internal static readonly string CHANNEL_ID = "fcm_notification_channel";
        internal static readonly int NOTIFICATION_ID = 101;
        private static readonly string TAG = "MainActivity";
        /// <summary>
        /// Read only in IsPlayServicesAvailable, where every use is guarded by a null check.
        /// </summary>
        private TextView msgText;
        /// <summary>
        /// Built in setServiceMethods and reused each time a "ServiceStarted" message starts the
        /// service.
        /// </summary>
        Android.Content.Intent serviceIntent;
        /// <summary>
        /// Kept so OnDestroy can unsubscribe the same delegate that OnCreate attached.
        /// </summary>
        EventHandler<ServiceConnectedEventArgs> locationServiceConnected;
        /// <summary>
        /// Pins the font scale to 1 so the user's system font size does not change text size;
        /// ScaledDensity becomes Density, e.g. density 2.0 gives scaled density 2.0 even with a 1.3
        /// system setting.
        /// </summary>
        private void initFontScale()
        {
            var configuration = Resources.Configuration;
            configuration.FontScale = 1;
            Android.Util.DisplayMetrics metrics = new DisplayMetrics();
            this.WindowManager.DefaultDisplay.GetMetrics(metrics);
            metrics.ScaledDensity = configuration.FontScale * metrics.Density;
            BaseContext.Resources.UpdateConfiguration(configuration, metrics);

        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate so the fixed scale is in place before any view is
            // inflated.
            initFontScale();
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;


            // These messages override at runtime the Portrait orientation declared in the Activity
            // attribute.
            MessagingCenter.Subscribe<Views.Popups.DriverSignature>(this, "allowLandScapePortrait", sender =>
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
            });
            MessagingCenter.Subscribe<Views.Popups.DriverSignature>(this, "preventLandScape", sender =>
            {

                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            });
            // Popup and Essentials are initialized before base.OnCreate, and Forms after it;
            // LoadApplication needs Forms to be initialized first.
            Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
            Platform.Init(this, savedInstanceState);
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);


            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);


            // App receives OnSaveSignature as a delegate, letting shared code write a signature
            // image to device storage.
            LoadApplication(new App(OnSaveSignature));

            // The handlers can only be attached once the service has connected, since
            // LocationService is reached through that connection; the lambda is also stored in the
            // field for later removal.
            ServiceActivity.Current.LocationServiceConnected += locationServiceConnected = (object sender, ServiceConnectedEventArgs e) =>
            {
                ServiceActivity.Current.LocationService.LocationChanged += HandleLocationChanged;
                ServiceActivity.Current.LocationService.ProviderDisabled += HandleProviderDisabled;
                ServiceActivity.Current.LocationService.ProviderEnabled += HandleProviderEnabled;
                ServiceActivity.Current.LocationService.StatusChanged += HandleStatusChanged;
            };



            // With fine location already granted, the service starts and camera and storage are
            // requested directly; otherwise only location is requested here and the rest follows
            // from its result.
            if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == (int)Android.Content.PM.Permission.Granted)
            {
                ServiceActivity.StartLocationService();

                if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) !=
                    (int)Android.Content.PM.Permission.Granted)
                {
                    RequestCameraPermission();
                }

                if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) !=
                   (int)Android.Content.PM.Permission.Granted)
                {
                    RequestStoragePermission();
                }
            }
            else
                RequestLocationPermission();



            // Each extra is read as a string; extras holding other types come back as null in the
            // log.
            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                }
            }


            // The return value is ignored; the call matters for its side effect of finishing the
            // activity on an unsupported device.
            IsPlayServicesAvailable();

            CreateNotificationChannel();


            setServiceMethods();



        }

        /// <summary>
        /// Stops the location service and detaches the connection handler so the destroyed activity
        /// is no longer referenced.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ServiceActivity.Current.LocationServiceConnected -= locationServiceConnected;
            ServiceActivity.StopLocationService();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The result is passed to the three plugins first so their own pending requests
            // complete, whatever the request code.
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == RC_REQUEST_LOCATION_PERMISSION)
            {
                // Success here needs exactly one result and that result granted.
                if (grantResults.Length == 1 &&
                  grantResults[0] == Android.Content.PM.Permission.Granted)
                {

                    ServiceActivity.StartLocationService();
                    // Storage is asked before camera; because of the else-if, camera is only
                    // requested here when storage is already granted, otherwise it waits for a
                    // later result.
                    if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != (int)Android.Content.PM.Permission.Granted)
                    {
                        RequestStoragePermission();
                    }
                    else if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) != (int)Android.Content.PM.Permission.Granted)
                    {
                        RequestCameraPermission();
                    }

                }
                else
                {
                    // After a denial the chain is rebuilt one step at a time: location again if
                    // still missing, storage only once location is granted, camera only once both
                    // are granted.
                    if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != (int)Android.Content.PM.Permission.Granted)
                    {
                        RequestLocationPermission();
                    }
                    if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != (int)Android.Content.PM.Permission.Granted &&
                        AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == (int)Android.Content.PM.Permission.Granted)
                    {
                        RequestStoragePermission();
                    }
                    if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) != (int)Android.Content.PM.Permission.Granted &&
                       AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == (int)Android.Content.PM.Permission.Granted
                       && AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == (int)Android.Content.PM.Permission.Granted)
                    {
                        RequestCameraPermission();
                    }
                }
            }
            // After the camera result, a still missing camera grant moves on to the storage
            // request.
            if (requestCode == RC_REQUIRED_CAMERA)
            {

                if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) !=
                (int)Android.Content.PM.Permission.Granted)
                {
                    RequestStoragePermission();
                }

            }

            if (AndroidX.Core.App.ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != (int)Android.Content.PM.Permission.Granted)
            {
                ServiceActivity.StartLocationService();

                return;
            }
        }

        /// <summary>
        /// When Android reports that the user declined before, a Snackbar explains the need and its
        /// OK button issues the request; otherwise the request is made at once. The answer arrives
        /// in OnRequestPermissionsResult under RC_REQUEST_LOCATION_PERMISSION.
        /// </summary>
        void RequestLocationPermission()
        {
            if (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessFineLocation))
            {
                // The Snackbar is anchored to the content root and stays until OK is tapped,
                // because of LengthIndefinite.
                Android.Views.View view = FindViewById(Android.Resource.Id.Content);
                Snackbar.Make(view, Resource.String.permission_location_rationale, Snackbar.LengthIndefinite)
                        .SetAction(
                            Resource.String.ok,
                            new Action<Android.Views.View>(delegate (Android.Views.View obj)
                            {
                                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, REQUIRED_PERMISSIONS, RC_REQUEST_LOCATION_PERMISSION);
                            })
                        )
                        .Show();

            }
            else
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, REQUIRED_PERMISSIONS, RC_REQUEST_LOCATION_PERMISSION);
            }
        }

        /// <summary>
        /// Same rationale-or-request pattern as for location, with an inline message and
        /// RC_REQUIRED_WRITE_EXTERNAL_STORAGE.
        /// </summary>
        void RequestStoragePermission()
        {
            if (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage))
            {
                Android.Views.View view = FindViewById(Android.Resource.Id.Content);
                Snackbar.Make(view, "This app requires access to the device write storage in order to work.", Snackbar.LengthIndefinite)
                        .SetAction(
                            Resource.String.ok,
                            new Action<Android.Views.View>(delegate (Android.Views.View obj)
                            {
                                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, REQUIRED_WRITE_EXTERNAL_STORAGE, RC_REQUIRED_WRITE_EXTERNAL_STORAGE);
                            })
                        )
                        .Show();

            }
            else
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, REQUIRED_WRITE_EXTERNAL_STORAGE, RC_REQUIRED_WRITE_EXTERNAL_STORAGE);
            }
        }
        /// <summary>
        /// Same rationale-or-request pattern, with RC_REQUIRED_CAMERA as the result code.
        /// </summary>
        void RequestCameraPermission()
        {
            if (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
            {
                Android.Views.View view = FindViewById(Android.Resource.Id.Content);
                Snackbar.Make(view, "This app requires access to the device camera in order to work.", Snackbar.LengthIndefinite)
                        .SetAction(
                            Resource.String.ok,
                            new Action<Android.Views.View>(delegate (Android.Views.View obj)
                            {
                                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, REQUIRED_CAMERA, RC_REQUIRED_CAMERA);
                            })
                        )
                        .Show();

            }
            else
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, REQUIRED_CAMERA, RC_REQUIRED_CAMERA);
            }
        }

        /// <summary>
        /// Attached in OnCreate once the location service connects, together with the three
        /// provider and status handlers below.
        /// </summary>
        public void HandleLocationChanged(object sender, Android.Locations.LocationChangedEventArgs e)
        {
            Android.Locations.Location location = e.Location;

            RunOnUiThread(() =>
            {
            });
        }

        public void HandleProviderDisabled(object sender, Android.Locations.ProviderDisabledEventArgs e)
        {
        }

        public void HandleProviderEnabled(object sender, Android.Locations.ProviderEnabledEventArgs e)
        {
        }
        public void HandleStatusChanged(object sender, Android.Locations.StatusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the system location settings unconditionally, unlike
        /// LocationActivity.OpenSettings, which checks the GPS provider first.
        /// </summary>
        public void LocationSourceSettings()
        {

            StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
        }

        public override void OnBackPressed()
        {
            // The popup plugin handles back first, closing an open popup; base.OnBackPressed runs
            // only when no popup takes the press.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        /// <summary>
        /// Returns true only on ConnectionResult.Success. A user-resolvable error shows the error
        /// text when msgText is set; any other error shows a fixed text and finishes the activity.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    if (msgText != null)
                        msgText.Text = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                }
                else
                {
                    if (msgText != null)
                        msgText.Text = "This device is not supported";
                    Finish();
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8 (API 26); older versions skip this.
            // Creating a channel whose id already exists does not make a duplicate.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(CHANNEL_ID,
                    "TMSOV Notifications",
                                             Android.App.NotificationImportance.High)
                {
                    Description = "Firebase Cloud Messages appear in this channel",
                    LockscreenVisibility = Android.App.NotificationVisibility.Public
                };
                channel.SetShowBadge(true);


                var notificationManager = (Android.App.NotificationManager)GetSystemService(Android.App.Service.NotificationService);

                notificationManager.CreateNotificationChannel(channel);
            }
        }






        /// <summary>
        /// Copies the stream into a file named filename; File.Create overwrites an existing file of
        /// that name. Errors from creating the directory or file, or from copying, are not caught
        /// and reach the awaiting caller.
        /// </summary>
        async System.Threading.Tasks.Task<bool> OnSaveSignature(Stream bitmap, string filename)
        {
            bool result = false;

            // The file goes in a path built from the data directory name under external public
            // storage.
            var _dir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DataDirectory.Path);
            var targetFile = System.IO.Path.Combine(_dir.ToString(), filename);
            // Does nothing if the directory already exists, so repeated saves are fine.
            System.IO.Directory.CreateDirectory(_dir.ToString());
            using (FileStream dest = System.IO.File.Create(targetFile))
            {
                await bitmap.CopyToAsync(dest);
                if (dest != null)
                {
                    result = true;
                }
            }

            return result;
        }


        /// <summary>
        /// Must run after LoadApplication so that shared code can publish "ServiceStarted" once the
        /// activity is subscribed.
        /// </summary>
        void setServiceMethods()
        {
            serviceIntent = new Android.Content.Intent(this, typeof(NORTALIX.Droid.Natives.LocationService));
            MessagingCenter.Subscribe<ServiceMessageModel>(this, "ServiceStarted", message =>
            {
                // From Android 8 a background start is restricted, so a foreground start is used;
                // Android then requires the service to call StartForeground soon after, or it
                // stops the service.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    StartForegroundService(serviceIntent);
                }
                else
                {
                    StartService(serviceIntent);
                }
            });
        }



    }
}
