// Stand-in for Android's activity manager: it starts activities and services of the head as the
// phone does (on the UI thread, through their life-cycle methods) and ends them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.StandIn
{
    public static class ActivityHost
    {
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();

        public static Activity Current { get; private set; }

        /// <summary>
        /// Set when the app's process was killed (KillProcess) or its last activity finished.
        /// </summary>
        public static bool Ended { get; private set; }

        public static event Action EndedChanged;

        /// <summary>
        /// The permissions the user refuses in the phone's permission dialog.
        /// </summary>
        public static HashSet<string> RefusedPermissions { get; } = new HashSet<string>();

        /// <summary>
        /// Starts the activity as the launcher icon does: created, started and resumed.
        /// </summary>
        public static T Launch<T>(Intent intent = null) where T : Activity, new()
        {
            // The app's own pictures folder (Environment.SpecialFolder.MyPictures, which .NET
            // reads from XDG_PICTURES_DIR) is <device>/data/Pictures.
            var pictures = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DeviceStorage.Root, "data", "Pictures"));
            System.Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", pictures.FullName);
            UiThread.Start();
            return UiThread.Invoke(() =>
            {
                var activity = new T();
                if (intent != null)
                    activity.Intent = intent;
                Current = activity;
                Ended = false;
                activity.PerformCreate(null);
                activity.PerformStart();
                return activity;
            });
        }

        /// <summary>
        /// The user leaves the app (home key): the activity stops and the app sleeps.
        /// </summary>
        public static void Sleep() => UiThread.Invoke(() => Current?.PerformStop());

        /// <summary>
        /// The user comes back to the app: the activity starts again and the app resumes.
        /// </summary>
        public static void Resume() => UiThread.Invoke(() => Current?.PerformStart());

        public static void Back() => UiThread.Invoke(() => Current?.OnBackPressed());

        internal static void StartActivity(Intent intent)
        {
            if (intent.Component != null && typeof(Activity).IsAssignableFrom(intent.Component))
            {
                var activity = (Activity)System.Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                UiThread.Post(() =>
                {
                    Current?.PerformStop();
                    Current?.PerformDestroy();
                    Current = activity;
                    activity.PerformCreate(null);
                    activity.PerformStart();
                });
                return;
            }
            Screen.Say("started activity " + (intent.Action ?? intent.Component?.Name));
        }

        internal static ComponentName StartService(Intent intent)
        {
            if (!services.TryGetValue(intent.Component, out var service))
            {
                service = (Service)System.Activator.CreateInstance(intent.Component);
                services[intent.Component] = service;
                Screen.Say("service started: " + intent.Component.Name);
                service.OnCreate();
            }
            service.OnStartCommand(intent, 0, services.Count);
            return new ComponentName(Application.Context.PackageName, intent.Component.FullName);
        }

        internal static void StopService(Service service)
        {
            if (services.Remove(service.GetType()))
            {
                service.OnDestroy();
                Screen.Say("service stopped: " + service.GetType().Name);
            }
        }

        internal static void Finished(Activity activity)
        {
            if (activity != Current)
                return;
            activity.PerformStop();
            activity.PerformDestroy();
            Screen.Say("activity finished: " + activity.GetType().Name);
            End();
        }

        internal static void Kill()
        {
            Screen.Say("process killed");
            End();
        }

        static void End()
        {
            Ended = true;
            EndedChanged?.Invoke();
        }

        /// <summary>
        /// A push message reaches the app's messaging service, as Firebase delivers it.
        /// </summary>
        public static void Deliver<TService>(Firebase.Messaging.RemoteMessage message) where TService : Firebase.Messaging.FirebaseMessagingService, new()
        {
            UiThread.Invoke(() => new TService().OnMessageReceived(message));
        }

        /// <summary>
        /// Firebase made a new device token: the app's service declared for the instance-id event
        /// hears of it after the current work, as on a new install.
        /// </summary>
        internal static void RefreshToken()
        {
            var type = Current?.GetType().Assembly.GetTypes().FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.INSTANCE_ID_EVENT")));
            if (type != null)
                UiThread.Post(() => ((Firebase.Iid.FirebaseInstanceIdService)System.Activator.CreateInstance(type)).OnTokenRefresh());
        }

        /// <summary>
        /// The user taps a shown notification: its intent starts the activity it names.
        /// </summary>
        public static void Tap(int notificationId)
        {
            UiThread.Invoke(() =>
            {
                var notification = NotificationManager.Shown[notificationId];
                NotificationManager.Shown.Remove(notificationId);
                StartActivity(notification.ContentIntent.Intent);
            });
        }
    }
}
