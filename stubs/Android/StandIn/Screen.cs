// Stand-in for the phone's screen: which Forms pages are shown (the renderer's part), the alerts,
// action sheets, snackbars and notifications on it, and the URLs handed to the browser.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    public class Alert
    {
        public Page Page { get; internal set; }
        public AlertArguments Arguments { get; internal set; }
        public ActionSheetArguments Sheet { get; internal set; }

        public string Title => Arguments?.Title ?? Sheet?.Title;

        public string Message => Arguments?.Message;

        /// <summary>
        /// The buttons in the order shown: accept then cancel, or the sheet's buttons.
        /// </summary>
        public IEnumerable<string> Buttons
        {
            get
            {
                if (Arguments != null)
                    return new[] { Arguments.Accept, Arguments.Cancel }.Where(b => b != null);
                return new[] { Sheet.Destruction }.Concat(Sheet.Buttons).Concat(new[] { Sheet.Cancel }).Where(b => !string.IsNullOrEmpty(b));
            }
        }

        /// <summary>
        /// Taps a button: true for an alert's accept button.
        /// </summary>
        public void Answer(string button)
        {
            Screen.Alerts.Remove(this);
            if (Arguments != null)
                Arguments.SetResult(button != null && button == Arguments.Accept);
            else
                Sheet.SetResult(button);
        }
    }

    public static class Screen
    {
        static readonly object subscriber = new object();
        static List<Page> shown = new List<Page>();
        static readonly PropertyInfo platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        public static double Width { get; } = 360;
        public static double Height { get; } = 640;

        public static List<Alert> Alerts { get; } = new List<Alert>();
        public static List<string> OpenedUris { get; } = new List<string>();
        public static List<string> Notifications { get; } = new List<string>();
        public static List<string> Logs { get; } = new List<string>();

        /// <summary>
        /// One line for each thing the phone shows or does outside the pages.
        /// </summary>
        public static event Action<string> Message;

        internal static void Say(string line)
        {
            Logs.Add(line);
            Message?.Invoke(line);
        }

        internal static void Start()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName,
                (page, args) => Alerts.Add(new Alert { Page = page, Arguments = args }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName,
                (page, args) => Alerts.Add(new Alert { Page = page, Sheet = args }));
            PopupNavigation.Instance.Changed += (s, e) => Refresh();
            UiThread.WorkDone += Refresh;
        }

        /// <summary>
        /// The pages shown now, from the bottom: the main page and the pages it shows (or the top
        /// modal page and its pages), then the popups.
        /// </summary>
        public static IReadOnlyList<Page> Pages
        {
            get
            {
                var pages = new List<Page>();
                var main = Application.Current?.MainPage;
                if (main == null)
                    return pages;
                var modal = main.Navigation.ModalStack.LastOrDefault();
                for (Page page = modal ?? main; page != null; page = Shown(page))
                    pages.Add(page);
                pages.AddRange(PopupNavigation.Instance.PopupStack);
                return pages;
            }
        }

        public static Page Top => Pages.LastOrDefault();

        /// <summary>
        /// The page on top, leaving popups aside.
        /// </summary>
        public static Page TopPage => Pages.LastOrDefault(p => !(p is PopupPage));

        static Page Shown(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation:
                    return navigation.CurrentPage;
                case FlyoutPage flyout:
                    return flyout.Detail;
                case IPageContainer<Page> container:
                    return container.CurrentPage;
                default:
                    return null;
            }
        }

        static readonly ConditionalWeakTable<NavigationPage, object> animated = new ConditionalWeakTable<NavigationPage, object>();

        /// <summary>
        /// As the Android renderer does, a push or pop finishes on a later turn of the UI thread
        /// (after its animation): until then the page popped is still in the stack, so a push
        /// made at once through its Navigation follows the pop.
        /// </summary>
        static void Animate(NavigationPage navigation)
        {
            if (animated.TryGetValue(navigation, out _))
                return;
            animated.Add(navigation, null);
            var controller = (INavigationPageController)navigation;
            controller.PushRequested += (s, e) => e.Task = Later();
            controller.PopRequested += (s, e) => e.Task = Later();
        }

        static System.Threading.Tasks.Task<bool> Later()
        {
            var done = new System.Threading.Tasks.TaskCompletionSource<bool>();
            UiThread.Post(() => done.SetResult(true));
            return done.Task;
        }

        /// <summary>
        /// Brings the renderer up to date: pages that left the screen disappear, pages that came
        /// on it are enabled, laid out and appear, as the Android renderer does.
        /// </summary>
        public static void Refresh()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var now = Pages.ToList();
                if (now.SequenceEqual(shown))
                    return;
                var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
                var come = now.Where(p => !shown.Contains(p)).ToList();
                shown = now;
                foreach (var page in gone)
                    page.SendDisappearing();
                foreach (var page in come)
                {
                    platformEnabled.SetValue(page, true);
                    if (page.Parent == null || page.Parent is Application || page is PopupPage)
                        page.Layout(new Rectangle(0, 0, Width, Height));
                    page.SendAppearing();
                    WebPages.Follow(page);
                    if (page is NavigationPage navigation)
                        Animate(navigation);
                }
            }
        }
    }
}
