// Stand-in for Xamarin.Forms.Platform.Android's Forms class: Init installs a headless platform
// (the UI thread, timers, the browser, device info and system resources) in place of the renderer.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            IsInitialized = true;
            UiThread.Start();
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            // The idiom is always Phone in this stub, unlike Xamarin.Forms, which picks Phone or
            // Tablet from the screen's size.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessResourcesProvider>();
            Screen.Start();
        }

        class HeadlessPlatformServices : IPlatformServices
        {
            static readonly System.Collections.Generic.HashSet<Timer> timers = new System.Collections.Generic.HashSet<Timer>();

            public bool IsInvokeRequired => !UiThread.IsCurrent;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// The theme is always Light here, unlike Xamarin.Forms, which follows the phone's
            /// night mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

            public Ticker CreateTicker() => new HeadlessTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    var response = await client.GetAsync(uri, cancellationToken);
                    return await response.Content.ReadAsStreamAsync();
                }
            }

            /// <summary>
            /// This stub has no application storage and always throws, unlike Xamarin.Forms, which
            /// returns an isolated store.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>
            /// The phone hands the address to the browser or the store; here the screen shows it.
            /// </summary>
            public void OpenUriAction(Uri uri)
            {
                Screen.OpenedUris.Add(uri.OriginalString);
                Screen.Say("opened " + uri.OriginalString);
            }

            /// <summary>
            /// Like a Handler's postDelayed: the callback runs on the UI thread after the interval
            /// and is scheduled again while it returns true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => UiThread.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        lock (timers) timers.Remove(timer);
                }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                lock (timers) timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => ActivityHost.Current?.Finish();

            /// <summary>
            /// No native view is measured here: the width is the constraint, or the screen width
            /// when unbounded, and the height is 40, or 0 for layouts. Xamarin.Forms measures the
            /// real native view instead.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var width = double.IsInfinity(widthConstraint) ? Screen.Width : widthConstraint;
                return new SizeRequest(new Size(width, view is Layout ? 0 : 40));
            }
        }

        /// <summary>
        /// No frames are drawn, so animations end at once at their final values.
        /// </summary>
        class HeadlessTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }

        class HeadlessDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(Screen.Width * ScalingFactor, Screen.Height * ScalingFactor);

            public override Size ScaledScreenSize => new Size(Screen.Width, Screen.Height);

            /// <summary>
            /// The density is fixed at 3, unlike Xamarin.Forms, which reads it from the display.
            /// </summary>
            public override double ScalingFactor => 3;
        }

        class HeadlessResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// The dictionary is always empty here, so no system styles exist, unlike
            /// Xamarin.Forms, which fills in its default styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
