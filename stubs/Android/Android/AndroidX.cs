// Stand-in for the AndroidX, Material, Play services and Firebase libraries the head uses, and
// for Plugin.CurrentActivity.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat
    {
        /// <summary>
        /// This phone grants the permissions the manifest asks for, but those the user refuses.
        /// </summary>
        public static int CheckSelfPermission(Context context, string permission)
        {
            var requested = context.PackageManager.GetPackageInfo(context.PackageName, 0).RequestedPermissions;
            return (int)(requested.Contains(permission) && !ActivityHost.RefusedPermissions.Contains(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied);
        }
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        /// <summary>
        /// Always false here. Android returns true after the user has refused a permission without
        /// choosing not to be asked again.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        /// <summary>
        /// The answer comes later on the UI thread, as from the phone's permission dialog.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Screen.Say("permission dialog: " + string.Join(", ", permissions));
            var results = permissions.Select(p => (Android.Content.PM.Permission)CheckSelfPermission(activity, p)).ToArray();
            UiThread.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public class NotificationCompat
    {
        public const int PriorityMax = 2;

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            /// <summary>
            /// The flag is ignored and never reaches the notification, unlike AndroidX, which
            /// stores auto-cancel, priority and defaults in the built notification.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetPriority(int priority) => this;

            public Builder SetDefaults(int defaults) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification) => NotificationManager.Instance.Notify(id, notification);
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar
    {
        public const int LengthIndefinite = -2;

        /// <summary>
        /// The snackbars shown.
        /// </summary>
        public static List<Snackbar> Shown { get; } = new List<Snackbar>();

        public string Text { get; private set; }
        public string ActionText { get; private set; }
        public Action<global::Android.Views.View> Action { get; private set; }
        global::Android.Views.View view;

        public static Snackbar Make(global::Android.Views.View view, string text, int duration) => new Snackbar { view = view, Text = text };

        public static Snackbar Make(global::Android.Views.View view, int resId, int duration) => Make(view, view.Resources.GetString(resId), duration);

        public Snackbar SetAction(int resId, Action<global::Android.Views.View> action)
        {
            ActionText = view.Resources.GetString(resId);
            Action = action;
            return this;
        }

        public void Show()
        {
            Shown.Add(this);
            Screen.Say("snackbar: " + Text + (ActionText != null ? " [" + ActionText + "]" : ""));
        }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult
    {
        public const int Success = 0;
    }

    /// <summary>
    /// This phone has Play services.
    /// </summary>
    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always reports success, whereas Play services checks what is installed on the device.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        /// <summary>
        /// Always false, unlike Play services, which calls some errors, such as a missing service,
        /// resolvable by the user.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => false;

        public string GetErrorString(int errorCode) => "error " + errorCode;
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }

    /// <summary>
    /// The device's registration token for push messages: made once, kept in the device folder.
    /// Making it is a token refresh, which the app's instance-id service hears of.
    /// </summary>
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token
        {
            // The token is made locally as a random value and is never null here. Firebase gets it
            // from its servers and may give null until registration finishes.
            get
            {
                var file = System.IO.Path.Combine(DeviceStorage.Root, "data", "fcm-token");
                if (!System.IO.File.Exists(file))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                    System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                    ActivityHost.RefreshToken();
                }
                return System.IO.File.ReadAllText(file);
            }
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public static List<string> Topics { get; } = new List<string>();

        public void SubscribeToTopic(string topic)
        {
            if (!Topics.Contains(topic))
                Topics.Add(topic);
        }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    /// <summary>
    /// A push message as Firebase delivers it.
    /// </summary>
    public class RemoteMessage
    {
        public RemoteMessage(string from, IDictionary<string, string> data, Notification notification)
        {
            From = from;
            Data = data;
            this.notification = notification;
        }

        readonly Notification notification;

        public string From { get; }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; private set; }

        public Context AppContext => Application.Context;

        /// <summary>
        /// Only keeps the activity given, whereas the plugin also follows later activities through
        /// lifecycle callbacks.
        /// </summary>
        public void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}
