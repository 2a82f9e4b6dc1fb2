using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using NORTALIX.Launcher;
using NORTALIX.Server;
using NORTALIX.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORTALIX.Tests
{
    /// <summary>
    /// One phone for a test: a fresh server and device folder, the app started as the launcher
    /// starts it, and ways to look at and wait for the screen.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public static readonly TimeSpan Patience = TimeSpan.FromSeconds(15);

        public string Device { get; } = Path.Combine(Path.GetTempPath(), "nortalix-test-" + Guid.NewGuid().ToString("N"));

        public Store Store => ServerHost.Store;

        public Phone()
        {
            Environment.SetEnvironmentVariable("NORTALIX_DEVICE", Device);
            Launcher.Launcher.Configure();
            if (Application.Current != null)
            {
                Ui(() => PopupNavigation.Instance.PopAllAsync());
                WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0, "the last test's popups did not close");
            }
            Screen.Alerts.Clear();
            Screen.OpenedUris.Clear();
            Xamarin.Essentials.DeviceInputs.SetNetwork(Xamarin.Essentials.NetworkAccess.Internet);
        }

        /// <summary>
        /// Stores the seeded driver as signed in, as an earlier run leaves the phone.
        /// </summary>
        public Phone SignedIn()
        {
            Settings.UserName = "DL10001";
            Settings.Password = "pass1234";
            return this;
        }

        public Phone Start()
        {
            Launcher.Launcher.Start();
            return this;
        }

        public static T Ui<T>(Func<T> work) => UiThread.Invoke(work);

        public static void Ui(Action work) => UiThread.Invoke(work);

        /// <summary>
        /// Waits until a page of the type is on top (popups aside), or a tabbed page of the type
        /// shows the tab on top, and gives it.
        /// </summary>
        public static T WaitFor<T>() where T : Page
        {
            T Shown() => Screen.TopPage as T ?? Screen.TopPage?.Parent as T;
            Assert.True(UiThread.WaitUntil(() => Shown() != null, Patience), typeof(T).Name + " never came; on top: " + Ui(() => Screen.TopPage?.GetType().Name));
            return Ui(Shown);
        }

        /// <summary>
        /// Waits until a popup of the type is shown (the sign-in's video trailer may come over it)
        /// and gives the top one.
        /// </summary>
        public static T WaitForPopup<T>() where T : Page
        {
            T Shown() => Screen.Pages.OfType<T>().LastOrDefault();
            Assert.True(UiThread.WaitUntil(() => Shown() != null, Patience), typeof(T).Name + " never came; on top: " + Ui(() => Screen.Top?.GetType().Name));
            return Ui(Shown);
        }

        /// <summary>
        /// The seeded driver signed in: DriverHome, with the sign-in's video trailer closed.
        /// </summary>
        public DriverHome Home()
        {
            SignedIn().Start();
            var home = WaitFor<DriverHome>();
            WaitForPopup<NORTALIX.Views.Popups.VideoTrailerDialog>();
            Ui(() => PopupNavigation.Instance.PopAllAsync());
            return home;
        }

        public static void WaitUntil(Func<bool> condition, string what)
        {
            Assert.True(UiThread.WaitUntil(condition, Patience), what);
        }

        public static Alert WaitForAlert()
        {
            WaitUntil(() => Screen.Alerts.Count > 0, "no alert was shown");
            return Ui(() => Screen.Alerts.Last());
        }

        public static T Find<T>(Element page, string name) where T : Element => Ui(() => page.FindByName<T>(name));

        public static void Click(Button button) => Ui(() => ((IButtonController)button).SendClicked());

        /// <summary>
        /// Taps the view as a finger does: the nearest tap handler on it or above it gets it.
        /// </summary>
        public static void Tap(View view) => Ui(() =>
        {
            for (Element element = view; element != null; element = element.Parent)
            {
                var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped((View)element);
                    return;
                }
            }
            throw new InvalidOperationException("nothing handles a tap there");
        });

        public void Dispose()
        {
            UiThread.WaitIdle();
        }
    }
}
