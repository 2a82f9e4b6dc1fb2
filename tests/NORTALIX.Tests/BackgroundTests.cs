using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using Firebase.Messaging;
using NORTALIX.Droid.Natives;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace NORTALIX.Tests
{
    public class BackgroundTests
    {
        /// <summary>
        /// Without a position the timer's call sends nothing and leaves the two-minute window
        /// unused; App's own timer (every 30 s) then sends once its stopwatch, running from the
        /// sleep, passes a minute: this test waits for it in real time, 60 to 90 seconds.
        /// </summary>
        [Fact]
        public void ATracingIsPostedWithThePositionOnceTheAppHasSleptAMinuteAndNoneAgainWithinTwoMinutes()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                try
                {
                    // WaitFor blocks until DriverHome is shown, so the sign-in has finished before
                    // the activity's state and the GPS are changed.
                    Phone.WaitFor<DriverHome>();
                    // App's stopwatch is static: an activity stopped by an earlier test left it
                    // running, so the app first comes back to the front and the count starts at
                    // this test's sleep.
                    ActivityHost.Resume();
                    Xamarin.Essentials.DeviceInputs.Gps = null;
                    Phone.Ui(() => DependencyService.Get<ILocSettings>().SendLocation());
                    // WaitIdle lets whatever SendLocation queued on the UI thread finish before
                    // the property is read, so a late write of the timestamp cannot slip past the
                    // Assert.Null below.
                    UiThread.WaitIdle();
                    Assert.Null(Phone.Ui(() => App.GetApplicationProperty(App.Timestamp)));

                    // The speed 12 comes back as 12f in the stored tracing and as 12.0 in
                    // Settings.LastSpeed; the tuple comparisons only compile because TruckSpeed is
                    // a float and LastSpeed a double.
                    Xamarin.Essentials.DeviceInputs.Gps = new Xamarin.Essentials.Location(13.7563, 100.5018) { Speed = 12 };
                    ActivityHost.Sleep();
                    // The 100-second limit sits above the 60 to 90 seconds that App's timer can
                    // take, and the list is read under the Store's lock, as every other read of
                    // the store in these tests is.
                    Assert.True(UiThread.WaitUntil(() => { lock (phone.Store) return phone.Store.Tracings.Count > 0; }, TimeSpan.FromSeconds(100)), "no tracing after the app slept");
                    // Single also proves that the sleep posted exactly one tracing, not one for
                    // each timer tick.
                    var trace = phone.Store.Tracings.Single();
                    Assert.Equal(("DL10001", "70-1234", 13.7563, 100.5018, 12f), (trace.DriverLicense, trace.TruckLicense, trace.Latitude, trace.Longitude, trace.TruckSpeed));
                    Assert.Equal((13.7563, 100.5018, 12.0), Phone.Ui(() => (Settings.Latitude, Settings.Longitude, Settings.LastSpeed)));

                    // A second fix at another spot, sent within two minutes of the first, must
                    // post nothing, so the count stays at one and Settings keeps the first fix's
                    // latitude.
                    Xamarin.Essentials.DeviceInputs.Gps = new Xamarin.Essentials.Location(13.8, 100.6);
                    Phone.Ui(() => DependencyService.Get<ILocSettings>().SendLocation());
                    UiThread.WaitIdle();
                    lock (phone.Store)
                        Assert.Single(phone.Store.Tracings);
                    Assert.Equal(13.7563, Phone.Ui(() => Settings.Latitude));
                }
                finally
                {
                    // Resume and clearing the GPS run even when an assertion fails, so later tests
                    // do not start with a sleeping activity or a leftover fix.
                    ActivityHost.Resume();
                    Xamarin.Essentials.DeviceInputs.Gps = null;
                }
            }
        }

        [Fact]
        public void TheSignInSendsTheRefreshedTokenAndAPushMessageShowsANotificationWhoseTapRestartsTheAppWithItsData()
        {
            using (var phone = new Phone())
            {
                phone.Home();
                var token = Firebase.Iid.FirebaseInstanceId.Instance.Token;
                lock (phone.Store)
                    Assert.Equal(token, phone.Store.Logins.Last().DeviceID);
                // The refresh log line is waited for rather than read at once, because the service
                // can log after the login has already reached the store.
                Phone.WaitUntil(() => Screen.Logs.Contains("D/FCMInstanceIdService: Refreshed token: " + token), "the token refresh did not run");
                Assert.Contains("news", FirebaseMessaging.Topics);

                var data = new Dictionary<string, string> { { "shipmentNo", "SH26120001" } };
                // A message with both a data map and a notification payload shows a notification
                // whose text is the title, a colon and the body.
                ActivityHost.Deliver<FCMMessagingService>(new RemoteMessage("server", data, new RemoteMessage.Notification("New shipment", "SH26120001 is assigned to you")));
                Assert.Contains("New shipment: SH26120001 is assigned to you", Screen.Notifications);

                // first holds the activity shown before the tap, so the wait passes only once a
                // different activity exists and it has logged the message's key and value.
                var first = ActivityHost.Current;
                ActivityHost.Tap(101);
                Phone.WaitUntil(() => ActivityHost.Current != first && Screen.Logs.Contains("D/MainActivity: Key: shipmentNo Value: SH26120001"), "the tap did not restart MainActivity with the message's data");

                // A data-only message (no notification payload) still carries its data to the tap.
                ActivityHost.Deliver<FCMMessagingService>(new RemoteMessage("server", new Dictionary<string, string> { { "shipmentNo", "SH26120003" } }, null));
                first = ActivityHost.Current;
                ActivityHost.Tap(101);
                Phone.WaitUntil(() => ActivityHost.Current != first && Screen.Logs.Contains("D/MainActivity: Key: shipmentNo Value: SH26120003"), "the data-only message's data did not reach MainActivity");
            }
        }

        [Fact]
        public void ARefusedStoragePermissionIsAskedForOnceNotOverAndOver()
        {
            using (var phone = new Phone())
            {
                // asked is the log count before start, so only the permission dialogs logged by
                // this run are counted.
                var asked = Screen.Logs.Count;
                ActivityHost.RefusedPermissions.Add(Android.Manifest.Permission.WriteExternalStorage);
                try
                {
                    phone.Start();
                    Phone.WaitFor<Login>();
                    // This wait is meant to time out: more than one dialog line within 2 seconds
                    // fails the test, while a single request is allowed.
                    Assert.False(UiThread.WaitUntil(() => Screen.Logs.Skip(asked).Count(l => l.StartsWith("permission dialog: ")) > 1, TimeSpan.FromSeconds(2)), "the refused permission was asked for again and again");
                }
                finally
                {
                    Phone.Ui(() => ActivityHost.RefusedPermissions.Clear());
                }
            }
        }

        [Fact]
        public void OpeningTheLocationSettingsWithTheGpsOnFinishesTheActivity()
        {
            using (new Phone().Start())
            {
                Phone.WaitFor<Login>();
                // OpenSettings is expected to end the activity synchronously on the UI thread, so
                // Ended is read right after the call with no wait.
                Phone.Ui(() => DependencyService.Get<ILocSettings>().OpenSettings());
                Assert.True(ActivityHost.Ended);
            }
        }

        [Fact]
        public void BackClosesTheOpenPopupBeforeThePageWhichThenClosesTheApp()
        {
            using (new Phone().Start())
            {
                var login = Phone.WaitFor<Login>();
                // With no network, the first button on Login shows the WarningInternet popup,
                // which puts something on the popup stack for back to close.
                Phone.Ui(() => Xamarin.Essentials.DeviceInputs.SetNetwork(Xamarin.Essentials.NetworkAccess.None));
                Phone.Click(Phone.Ui(() => Elements.Walk(login).OfType<Button>().First()));
                Phone.WaitForPopup<WarningInternet>();

                // The first back only pops the popup: Login stays on top and the activity keeps
                // running; the second back, with no popup left, ends the activity.
                ActivityHost.Back();
                Phone.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0, "back did not close the popup");
                Assert.Same(login, Phone.Ui(() => Screen.Top));
                Assert.False(ActivityHost.Ended);

                ActivityHost.Back();
                Phone.WaitUntil(() => ActivityHost.Ended, "back on the login page did not close the app");
            }
        }
    }
}
