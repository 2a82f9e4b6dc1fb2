// Stand-in for Android.OS, Android.Util, Android.Runtime, Android.Provider, Android.Webkit,
// Android.Media and Android.Manifest of Mono.Android.
using System;
using System.Collections.Generic;
using System.IO;
using Android.StandIn;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ICollection<string> KeySet() => values.Keys;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;
    }

    public enum BuildVersionCodes
    {
        O = 26,
        S = 31,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This is fixed at 31 here; on a device it is the API level the device runs.
            /// </summary>
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)31;
        }
    }

    public static class Environment
    {
        public static Java.IO.File DataDirectory { get; } = new Java.IO.File("/data");

        public static string DirectoryPictures { get; } = "Pictures";

        /// <summary>
        /// A folder under the phone's shared storage, which is the device folder's sdcard here.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = System.IO.Path.Combine(DeviceStorage.Root, "sdcard", type.TrimStart('/'));
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            // The pid is ignored, unlike Android, which kills the process with that id.
            ActivityHost.Kill();
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>
        /// Android's DisplayMetrics starts with every field at zero; these defaults describe a 1080
        /// by 1920 screen at density 3.
        /// </summary>
        public float Density { get; set; } = 3;
        public float ScaledDensity { get; set; } = 3.9f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public static class Log
    {
        public static int Debug(string tag, string message)
        {
            Screen.Say("D/" + tag + ": " + message);
            // This always returns 0, whereas Android returns the number of bytes written.
            return 0;
        }

        public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Webkit
{
    /// <summary>
    /// The cookies of the WebViews, kept by the WebView stand-in.
    /// </summary>
    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookie() => WebPages.ClearCookies();
    }
}

namespace Android.Media
{
    public class MediaScannerConnection
    {
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string Camera = "android.permission.CAMERA";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
        }
    }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public override string ToString() => Path;
    }
}
