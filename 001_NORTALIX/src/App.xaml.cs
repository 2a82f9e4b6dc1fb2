/*
 * Picks the first page by connectivity and, when online with a pending delivery, replays delivery
 * notes completed offline to the image and shipment services. After start it subscribes to
 * one-time-code requests and runs a 30-second timer that sends the device location while the app
 * is asleep. That timer depends on a static stopwatch that OnSleep starts and OnResume resets. The
 * class also wraps Application.Properties as a key/value store, hands signature saving to a
 * delegate given at construction, opens picture files as streams and pushes popup pages.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NORTALIX.Crosses;
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace NORTALIX
{
    public partial class App : Application
    {
        /// <summary>
        /// Set only by the constructor that takes a delegate; SaveSignature calls it through the
        /// current App.
        /// </summary>
        private readonly Func<Stream, string, Task<bool>> saveSignatureDelegate;
        /// <summary>
        /// Threshold in whole minutes that the sleep stopwatch must reach before the timer in
        /// OnStart sends a location.
        /// </summary>
        private const int defaultTimespan = 1;

        public static string[] EXCEPT_STATUS = new string[]
        {
            "ASSIGNED",
            "COMPLETE",
        };

        public static string Timestamp = "Timestamp";

        public static string UserInfo = "UserInfo";

        public static string IsVideoTrailer = "IsVideoTrailer";

        /// <summary>
        /// Sent (by App, with the shipment number) when a delivery needs a one-time code.
        /// </summary>
        public static string OTPSendingNotification = "OTPSendingNotification";

        /// <summary>
        /// Sent (by the waiting indicator of the code popup) when the typed code was right.
        /// </summary>
        public static string OTPResultVerificationNotification = "OTPResultVerificationNotification";

        /// <summary>
        /// Goes straight to the splash screen, with no connectivity check, no offline replay and no
        /// signature delegate.
        /// </summary>
        public App()
        {
            InitializeComponent();
            MainPage = new SplashScreen(true);
        }

        /// <summary>
        /// Shows the splash screen when a connection is available, otherwise the login page.
        /// </summary>
        public App(Func<Stream, string, Task<bool>> saveSignature)
        {
            InitializeComponent();

            saveSignatureDelegate = saveSignature;
            // Remove any caching objects.
            DependencyService.Get<ICookiesManager>().Clear();
            var networkAccess = Connectivity.NetworkAccess;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // Counts as online when a WiFi profile is present even if full internet access is not
            // reported.
            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi) ||
                networkAccess == NetworkAccess.Internet)
            {
                if(Settings.DeliveryNo != "")
                {
                    var shipmentService = new ShipmentService();
                    var imageStoreService = new ImageStoreService();
                    var offlineDeliveries = new List<DeliveryOfflineModel>();
                    // Records are separated by '^' and fields by '|', so
                    // "S1|D1|COMPLETE|C1|Name|Addr^" splits into that record and a trailing empty
                    // string, which the check below skips.
                    string[] OfflineDelDataArray = Settings.DeliveryNoteOffline.Split(new char[] { '^' });
                    for (int i = 0; i < OfflineDelDataArray.Length; i++)
                    {
                        if (OfflineDelDataArray[i] != "")
                        {
                            // Fields are taken by position: shipment, delivery, status, ship-to
                            // code, ship-to name, ship-to address.
                            string[] OfflineDelValueSplit = OfflineDelDataArray[i].Split(new char[] { '|' });

                            offlineDeliveries.Add(new DeliveryOfflineModel
                            {
                                ShipmentNo = OfflineDelValueSplit[0],
                                DeliveryNo = OfflineDelValueSplit[1],
                                DeliveryStatus = OfflineDelValueSplit[2],
                                ShipToCode = OfflineDelValueSplit[3],
                                ShipToName = OfflineDelValueSplit[4],
                                ShipToAddr = OfflineDelValueSplit[5],
                            });
                        }
                    }

                    // The notes delivered offline go to the server, each with the signature
                    // SignatureOffline saved as the ship-to's SIG image; once all are sent the
                    // records are cleared, so a later start sends nothing twice.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The queued work runs after the constructor has already set MainPage, so
                        // the splash screen does not wait for the upload.
                        try
                        {
                            // Only records with status COMPLETE are sent; records with other
                            // statuses are still dropped when the settings are cleared below.
                            foreach (var dn in offlineDeliveries.Where(od => od.DeliveryStatus == "COMPLETE"))
                            {
                                var imageStore = new ImageStoreModel { ShipmentNo = dn.ShipmentNo, LocationCode = dn.ShipToCode };
                                // Every completed record sends the same file, OfflineSign.png from
                                // the MyPictures folder, as its signature image.
                                imageStore.ImageList.Add(new ImageDataModel { IsSign = true, ImageType = "SIG", ContentType = "image/png", FileName = "OfflineSign.png", ImageBytes = File.ReadAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "OfflineSign.png")) });
                                // The image is confirmed before the status update, and the update
                                // only runs if the image call succeeded.
                                if (!(await imageStoreService.ConfirmDestination(imageStore)).Success ||
                                    !(await shipmentService.UpdateStatus(dn.ShipmentNo, "COMPLETE", new List<DeliveryNoteModel> { new DeliveryNoteModel { DeliveryNo = dn.DeliveryNo } }, "")).Success)
                                {
                                    // Stopping here skips the clearing below, so the stored
                                    // records stay for a later start; an exception in the loop has
                                    // the same effect.
                                    return;
                                }
                            }
                            Settings.DeliveryNoteOffline = "";
                            Settings.DeliveryNo = "";
                        }
                        catch (Exception)
                        {
                        }
                    });
                }

                MainPage = new SplashScreen(true);

            }
            else
            {
                MainPage = new Login(false);
            }

            

        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
        }

        protected override void OnStart()
        {
            try
            {
                // Handle when your app starts
                handleReceivedMessages();

                ILocSettings LocationService = DependencyService.Get<ILocSettings>();
                
                // Runs every 30 seconds for the life of the app; the stopwatch only runs between
                // OnSleep and OnResume, so locations go out only while asleep.
                Device.StartTimer(new TimeSpan(0, 0, 30), () =>
                {
                    
                    if (stopWatch.IsRunning)
                    {
                        // With a one-minute threshold and 30-second ticks, a location is sent
                        // roughly every 60 to 90 seconds of sleep, since the stopwatch restarts
                        // after each send.
                        if (stopWatch.Elapsed.Minutes >= defaultTimespan )
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                LocationService.SendLocation();

                            });

                            stopWatch.Restart();
                        }

                    }

                    // Returning true keeps the timer repeating.
                    return true; 
                });

            }
            catch
            {

            }
        }

        /// <summary>
        /// Shared by OnSleep, OnResume and the OnStart timer.
        /// </summary>
        static readonly Stopwatch stopWatch = new Stopwatch();


        protected override void OnSleep()
        {
            // Handle when your app sleeps
            stopWatch.Start();
        }

        protected override void OnResume()
        {
            // Reset both stops the stopwatch and zeroes it, so the next sleep counts from zero.
            stopWatch.Reset();

            // Handle when your app resumes
        }

        /// <summary>
        /// Returns null when the key is absent, so a stored null and a missing key look the same.
        /// </summary>
        public static object GetApplicationProperty(string propertyKey)
        {
            object value = null;

            var dictionary = Current.Properties;
            if (dictionary.ContainsKey(propertyKey))
            {
                value = dictionary[propertyKey];
            }

            return value;
        }

        public static Task<bool> SaveSignature(Stream bitmap, string filename)
        {
            // Casts the current application to App to reach the delegate set by the second
            // constructor.
            return ((App)Current).saveSignatureDelegate(bitmap, filename);
        }

        public static Stream LoadSampleStream(string filename)
        {
            try
            {
                
                // Reads from CommonPictures, a different folder from the MyPictures path used for
                // the offline signature.
                var picture = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
                return new FileStream(System.IO.Path.Combine(picture, filename), FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file, yields null; on success the caller owns the
                // returned stream and must dispose it.
                return null;
            }
        }

        public static void SetApplicationProperty(string propertyKey, object obj)
        {
            var dictionary = Current.Properties;

            // Adds the key or overwrites its value, so repeated calls never throw for a duplicate
            // key.
            if (dictionary.ContainsKey(propertyKey))
            {
                dictionary[propertyKey] = obj;
            }
            else
            {
                dictionary.Add(propertyKey, obj);
            }
        }

        /// <summary>
        /// A delivery asks for a one-time code: the server makes one for the shipment and texts it
        /// to the receiver. Only this App's messages are taken.
        /// </summary>
        void handleReceivedMessages()
        {
            // Passing this as the sender filter ties the subscription to this instance; the result
            // of SendOTP is awaited and discarded.
            MessagingCenter.Subscribe<App, string>(this, OTPSendingNotification, async (sender, shipmentNo) => await new OTPService().SendOTP(shipmentNo), this);
        }

        /// <summary>
        /// Shows a page by its name (uri) with a parameter for it; the one caller shows a popup,
        /// which goes on the popup stack (popups are modal by nature).
        /// </summary>
        public Task NavigateAsync(Uri uri, Page page, object parameter, bool useModalNavigation, bool animated)
        {
            // The uri, parameter and useModalNavigation arguments are ignored; page must be a
            // PopupPage or the cast throws.
            return PopupNavigation.Instance.PushAsync((PopupPage)page, animated);
        }
    }
}
