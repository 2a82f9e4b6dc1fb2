// Stand-in for Android.Content of Mono.Android: contexts, intents, the package manager (read from
// the head's AndroidManifest.xml) and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.OS;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        public virtual Res.Resources Resources => Res.Resources.Instance;

        public PM.PackageManager PackageManager => PM.PackageManager.Instance;

        public string PackageName => PM.PackageManager.Instance.Manifest.PackageName;

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LocationService:
                    return Locations.LocationManager.Instance;
                case NotificationService:
                    return App.NotificationManager.Instance;
                // Services other than location and notification give null here, while Android
                // returns an object for each of its system service names.
                default:
                    return null;
            }
        }

        public void StartActivity(Intent intent)
        {
            ActivityHost.StartActivity(intent);
        }

        public ComponentName StartService(Intent intent) => ActivityHost.StartService(intent);

        public ComponentName StartForegroundService(Intent intent) => ActivityHost.StartService(intent);
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// This gives the wrapper itself, whereas Android's ContextWrapper returns the context it
        /// was built around.
        /// </summary>
        public Context BaseContext => this;
    }

    public class ComponentName
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864,
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public class Intent
    {
        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context context, Type type)
        {
            // The context is ignored and the component is kept as a type, where Android builds a
            // ComponentName from the context's package and the class.
            Component = type;
        }

        public string Action { get; }

        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras = Extras ?? new Bundle();
            Extras.PutString(name, value);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1,
    }

    public enum Permission
    {
        Granted = 0,
        Denied = -1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        public string[] RequestedPermissions { get; internal set; }
    }

    /// <summary>
    /// Knows the one installed package: the head's manifest, copied beside the program.
    /// </summary>
    public class PackageManager
    {
        internal static readonly PackageManager Instance = new PackageManager();

        PackageInfo manifest;

        internal PackageInfo Manifest => manifest ?? (manifest = Read());

        static PackageInfo Read()
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var root = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
            return new PackageInfo
            {
                PackageName = (string)root.Attribute("package"),
                VersionName = (string)root.Attribute(android + "versionName"),
                VersionCode = (int?)root.Attribute(android + "versionCode") ?? 0,
                RequestedPermissions = root.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")).ToArray(),
            };
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Manifest.PackageName)
                throw new NameNotFoundException();
            return Manifest;
        }

        public class NameNotFoundException : Exception
        {
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration
    {
        public float FontScale { get; set; } = 1.3f;
    }

    public partial class Resources
    {
        internal static readonly Resources Instance = new Resources();

        public Configuration Configuration { get; private set; } = new Configuration();

        public Util.DisplayMetrics DisplayMetrics { get; private set; } = new Util.DisplayMetrics();

        public void UpdateConfiguration(Configuration configuration, Util.DisplayMetrics metrics)
        {
            Configuration = configuration;
            DisplayMetrics = metrics;
        }

        /// <summary>
        /// A string resource's text, by the id the head's generated R gives it.
        /// </summary>
        public string GetString(int id) => ResourceTable.String(id);
    }

    /// <summary>
    /// The head's resources: R.txt (aapt's symbol list) and res/values/strings.xml beside the
    /// program.
    /// </summary>
    static class ResourceTable
    {
        static Dictionary<int, string> names;

        internal static string String(int id)
        {
            if (names == null)
            {
                names = new Dictionary<int, string>();
                var symbols = Path.Combine(AppContext.BaseDirectory, "R.txt");
                if (File.Exists(symbols))
                    foreach (var parts in File.ReadAllLines(symbols).Select(l => l.Split(' ')).Where(p => p.Length == 4 && p[1] == "string"))
                        names[Convert.ToInt32(parts[3], 16)] = parts[2];
            }
            if (!names.TryGetValue(id, out var name))
                throw new Resources.NotFoundException();
            // Only the default res/values folder is read, with no choice by locale as Android
            // makes. A name missing from strings.xml throws InvalidOperationException from First
            // rather than Resources.NotFoundException.
            var strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "res", "values", "strings.xml")).Root;
            return strings.Elements("string").First(e => (string)e.Attribute("name") == name).Value;
        }
    }

    public partial class Resources
    {
        public class NotFoundException : Exception
        {
        }
    }
}
