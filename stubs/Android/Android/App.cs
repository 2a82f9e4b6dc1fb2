// Stand-in for Android.App of Mono.Android: activities, the application, services, notifications
// and the attributes the head puts on its classes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        internal static readonly Application Instance = new Application();

        public static Context Context => Instance;
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; } = new Intent();

        public Application Application => Application.Instance;

        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        public Window Window { get; } = new Window();

        public Content.PM.ScreenOrientation RequestedOrientation
        {
            get => orientation;
            set
            {
                orientation = value;
                Screen.Say("orientation " + value);
            }
        }

        Content.PM.ScreenOrientation orientation = Content.PM.ScreenOrientation.Portrait;

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>
        /// Every id gives a new view bound to this activity, whereas Android looks the id up in the
        /// content view and gives null for an unknown id.
        /// </summary>
        public View FindViewById(int id) => new View(this);

        public void RunOnUiThread(Action action)
        {
            if (UiThread.IsCurrent)
                action();
            else
                UiThread.Post(action);
        }

        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            ActivityHost.Finished(this);
        }

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);

        internal void PerformStart() => OnStart();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();

        class WindowManagerImpl : IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    public class Service : ContextWrapper
    {
        public const string NotificationService = Context.NotificationService;

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        public void StartForeground(int id, Notification notification)
        {
            // This only writes a line to the screen and does not add the notification to Shown,
            // whereas Android posts it like any other notification while the service runs in the
            // foreground.
            Screen.Say("foreground service " + GetType().Name + ": " + notification);
        }

        public void StopSelf()
        {
            ActivityHost.StopService(this);
        }
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    [Flags]
    public enum NotificationDefaults
    {
        All = -1,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool ShowBadge { get; private set; }

        public void SetShowBadge(bool show) => ShowBadge = show;
    }

    public class Notification
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int SmallIcon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }

        public override string ToString() => Title + ": " + Text;
    }

    /// <summary>
    /// Shows notifications; a notification on a channel that was never created is not shown.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        internal static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// The notifications shown, by id; tapping one starts its content intent.
        /// </summary>
        public static Dictionary<int, Notification> Shown { get; } = new Dictionary<int, Notification>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            Channels[channel.Id] = channel;
        }

        internal void Notify(int id, Notification notification)
        {
            if (notification.ChannelId == null || !Channels.ContainsKey(notification.ChannelId))
            {
                Screen.Say("notification dropped: no channel " + notification.ChannelId);
                return;
            }
            Shown[id] = notification;
            Screen.Notifications.Add(notification.ToString());
            Screen.Say("notification #" + id + " " + notification);
        }
    }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// The context, request code and flags are ignored, and each call makes a new pending
        /// intent. Android hands back a matching existing one and, with UpdateCurrent, replaces its
        /// extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }
    }
}
