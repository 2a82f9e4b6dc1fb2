// Stand-in for the phone's screen and touch: prints the page on top as text and turns typed
// commands into taps, typing, the back key and the device's inputs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.StandIn;
using Xamarin.Forms;

namespace NORTALIX.Launcher
{
    /// <summary>
    /// Renders the page stack, then alerts and snackbars, as indented text, numbering each
    /// tappable, typable or pickable element in targets as it goes. Once a popup page is reached,
    /// usable marks where the popup's targets begin, and earlier numbers are refused. Execute
    /// renders again first, so numbers and names refer to the current screen, then runs most
    /// actions on the UI thread and calls UiThread.WaitIdle before returning. Commands that only
    /// queue device input or report answer at once. Rows of horizontal stacks and grids print on
    /// one line, and list rows become numbered Row targets.
    /// </summary>
    public static class ConsoleScreen
    {
        /// <summary>
        /// What can be tapped, typed into or picked on the screen now, by number.
        /// </summary>
        static readonly List<object> targets = new List<object>();

        /// <summary>
        /// A popup covers the page under it: only its own targets (from this index on) can be used.
        /// </summary>
        static int usable;

        /// <summary>
        /// The labels under the usable part of the screen: tapping one taps what holds it.
        /// </summary>
        static readonly List<Label> labels = new List<Label>();

        public const string Help =
@"commands (n is a number shown on the screen, or a name or text on it):
  tap n | type n text | pick n item | toggle n | answer button | back
  camera file | scan code | sign | gps lat lon [speed] | offline | online
  sleep | resume | notify title|body[|key=value,...] | open-notification n
  wait seconds | show | help | quit";

        public static string Render()
        {
            return UiThread.Invoke(() =>
            {
                targets.Clear();
                labels.Clear();
                usable = 0;
                var text = new StringBuilder();
                foreach (var page in Screen.Pages)
                {
                    if (page is Rg.Plugins.Popup.Pages.PopupPage)
                    {
                        usable = targets.Count;
                        labels.Clear();
                    }
                    RenderPage(page, text);
                }
                foreach (var alert in Screen.Alerts)
                    text.AppendLine("ALERT " + alert.Title + (alert.Message != null ? ": " + alert.Message : "") + "  " + string.Join(" ", alert.Buttons.Select(b => "[" + b + "]")));
                foreach (var bar in Google.Android.Material.Snackbar.Snackbar.Shown)
                    text.AppendLine("SNACKBAR " + bar.Text + " [" + bar.ActionText + "]");
                return text.ToString();
            });
        }

        static string Mark(object target)
        {
            targets.Add(target);
            return "[" + targets.Count + "]";
        }

        static void RenderPage(Page page, StringBuilder text)
        {
            var kind = page is Rg.Plugins.Popup.Pages.PopupPage ? "POPUP " : "";
            if (!(page is NavigationPage))
                text.AppendLine("== " + kind + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title + " (" + page.GetType().Name + ")") + " ==");
            if (page is NavigationPage || page is TabbedPage)
            {
                foreach (var item in page.ToolbarItems)
                    text.AppendLine("  toolbar " + Mark(item) + " " + item.Text);
                if (page is TabbedPage tabs)
                    text.AppendLine("  tabs " + string.Join(" ", tabs.Children.Select(c => (c == tabs.CurrentPage ? "*" : "") + Mark(c) + " " + (c.Title ?? c.GetType().Name))));
                return;
            }
            foreach (var item in page.ToolbarItems)
                text.AppendLine("  toolbar " + Mark(item) + " " + item.Text);
            if (page is ContentPage content && content.Content != null)
                RenderView(content.Content, text, 1);
        }

        static void RenderView(Element element, StringBuilder text, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var indent = new string(' ', depth * 2);
            var line = Describe(element);
            if (line != null)
                text.AppendLine(indent + line + (element is VisualElement shown && !shown.IsEnabled ? " disabled" : ""));
            if (element is ListView list)
            {
                if (list.Header is View header)
                    RenderView(header, text, depth + 1);
                RenderList(list, text, indent + "  ");
                return;
            }
            if (element is WebView web)
            {
                var page = WebPages.Content(web);
                if (page != null)
                    foreach (var l in page.Value.Text.Split('\n').Take(25))
                        text.AppendLine(indent + "  | " + l);
                return;
            }
            if (line == null && (element is StackLayout row && row.Orientation == StackOrientation.Horizontal || element is Grid))
            {
                // A row of the layout is drawn on one line.
                var cells = new StringBuilder();
                foreach (var child in ((IElementController)element).LogicalChildren)
                    RenderView(child, cells, 0);
                var parts = cells.ToString().Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
                if (parts.Count > 0)
                    text.AppendLine(indent + string.Join("  ", parts));
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                RenderView(child, text, line != null && !(element is Layout) ? depth + 1 : depth);
        }

        static string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    var said = label.FormattedText?.ToString() ?? label.Text;
                    if (string.IsNullOrWhiteSpace(said))
                        return null;
                    labels.Add(label);
                    return (Tappable(label) ? Mark(label) + " " : "") + said;
                case Button button:
                    return Mark(button) + " (" + button.Text + ")";
                case Entry entry:
                    return Mark(entry) + " " + Name(entry) + " [" + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text) + "]" + (string.IsNullOrEmpty(entry.Text) && entry.Placeholder != null ? " (" + entry.Placeholder + ")" : "");
                case Editor editor:
                    return Mark(editor) + " " + Name(editor) + " [" + editor.Text + "]" + (string.IsNullOrEmpty(editor.Text) && editor.Placeholder != null ? " (" + editor.Placeholder + ")" : "");
                case Picker picker:
                    return Mark(picker) + " " + Name(picker) + " <" + (picker.SelectedItem != null ? picker.ItemDisplayBinding == null ? picker.SelectedItem.ToString() : picker.Items[picker.SelectedIndex] : picker.Title) + "> of " + string.Join(" / ", Items(picker));
                case DatePicker date:
                    return Mark(date) + " " + Name(date) + " <" + date.Date.ToString(date.Format ?? "d") + ">";
                case Switch toggle:
                    return Mark(toggle) + " " + Name(toggle) + " " + (toggle.IsToggled ? "[on]" : "[off]");
                case CheckBox check:
                    return Mark(check) + " " + (check.IsChecked ? "[x]" : "[ ]") + " " + Name(check);
                case XLabs.Forms.Controls.CheckBox check:
                    return Mark(check) + " " + (check.Checked ? "[x]" : "[ ]") + " " + Name(check);
                case Image image:
                    var source = image.Source is FileImageSource file ? file.File : image.Source is StreamImageSource ? "picture" : null;
                    if (source == null && !Tappable(image))
                        return null;
                    return (Tappable(image) ? Mark(image) + " " : "") + "<image " + (source ?? Name(image)) + ">";
                case SignaturePad.Forms.SignaturePadView pad:
                    return Mark(pad) + " signature pad " + (pad.IsBlank ? "(blank)" : "(signed)");
                case Xamarin.Forms.Maps.Map map:
                    var region = map.VisibleRegion;
                    return "map " + (region == null ? "" : "centre " + region.Center.Latitude.ToString("0.#####") + "," + region.Center.Longitude.ToString("0.#####") + " radius " + region.Radius.Kilometers.ToString("0.#") + " km")
                        + string.Concat(map.Pins.Select(p => "\n    pin " + p.Label + " at " + p.Position.Latitude.ToString("0.#####") + "," + p.Position.Longitude.ToString("0.#####")));
                case WebView web:
                    var page = WebPages.Content(web);
                    return "web " + (page?.Url ?? (web.Source as UrlWebViewSource)?.Url ?? "(loading)");
                case ListView list:
                    return "list " + Name(list);
                case View view when Tappable(view):
                    return Mark(view) + " {" + Name(view) + "}";
                default:
                    return null;
            }
        }

        static IEnumerable<string> Items(Picker picker) => picker.Items.Count > 0 ? (IEnumerable<string>)picker.Items : (picker.ItemsSource?.Cast<object>().Select(o => o.ToString()) ?? Enumerable.Empty<string>());

        static string Name(Element element)
        {
            var name = element.StyleId ?? element.AutomationId;
            return string.IsNullOrEmpty(name) ? element.GetType().Name : name;
        }

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static void RenderList(ListView list, StringBuilder text, string indent)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                var row = new StringBuilder();
                if (cell is ViewCell viewCell && viewCell.View != null)
                    RenderView(viewCell.View, row, 0);
                else if (cell is TextCell textCell)
                    row.AppendLine(textCell.Text + " " + textCell.Detail);
                text.AppendLine(indent + Mark(new Row(list, i, cell)) + " row " + (i + 1) + ": " + string.Join(" | ", row.ToString().Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0)));
            }
        }

        class Row
        {
            public Row(ListView list, int index, Cell cell)
            {
                List = list;
                Index = index;
                Cell = cell;
            }

            public ListView List { get; }
            public int Index { get; }
            public Cell Cell { get; }
        }

        static object Find(string what)
        {
            if (int.TryParse(what, out var n) && n >= 1 && n <= targets.Count)
                return n > usable ? targets[n - 1] : throw new ArgumentException("that is under the popup");
            // By name or text, the first one shown wins.
            foreach (var target in targets.Skip(usable))
            {
                switch (target)
                {
                    case Element element when Name(element) == what:
                    case Button button when button.Text == what:
                    case Label label when label.Text == what:
                    case ToolbarItem item when item.Text == what:
                    case Page page when page.Title == what:
                        return target;
                }
            }
            return labels.FirstOrDefault(l => l.Text == what) ?? throw new ArgumentException("nothing on the screen is called " + what);
        }

        /// <summary>
        /// Carries out one command; the answer is what the user sees change, or an error.
        /// </summary>
        public static string Execute(string command)
        {
            var words = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            var verb = words[0].ToLowerInvariant();
            // The targets are those of the screen as it is now.
            Render();
            var rest = words.Length > 1 ? words[1] : "";
            var args = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            switch (verb)
            {
                case "help":
                    return Help;
                case "show":
                    return "";
                case "tap":
                    UiThread.Invoke(() => Tap(Find(rest)));
                    break;
                case "type":
                    UiThread.Invoke(() => Type(Find(args[0]), args.Length > 1 ? args[1] : ""));
                    break;
                case "pick":
                    UiThread.Invoke(() => Pick((Picker)Find(args[0]), args[1]));
                    break;
                case "toggle":
                    UiThread.Invoke(() => Toggle(Find(rest)));
                    break;
                case "answer":
                    UiThread.Invoke(() =>
                    {
                        var alert = Screen.Alerts.LastOrDefault() ?? throw new ArgumentException("no alert is shown");
                        alert.Answer(alert.Buttons.FirstOrDefault(b => string.Equals(b, rest, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException("the alert has no button " + rest));
                    });
                    break;
                case "back":
                    ActivityHost.Back();
                    break;
                case "sleep":
                    ActivityHost.Sleep();
                    break;
                case "resume":
                    ActivityHost.Resume();
                    break;
                case "offline":
                    UiThread.Invoke(() => Xamarin.Essentials.DeviceInputs.SetNetwork(Xamarin.Essentials.NetworkAccess.None));
                    break;
                case "online":
                    UiThread.Invoke(() => Xamarin.Essentials.DeviceInputs.SetNetwork(Xamarin.Essentials.NetworkAccess.Internet));
                    break;
                case "gps":
                    var gps = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    Xamarin.Essentials.DeviceInputs.Gps = new Xamarin.Essentials.Location(gps[0], gps[1]) { Speed = gps.Length > 2 ? gps[2] : (double?)null };
                    return "gps at " + gps[0] + "," + gps[1];
                case "camera":
                    if (!File.Exists(rest))
                        return "no file " + rest;
                    Plugin.Media.DeviceInputs.Pictures.Enqueue(Path.GetFullPath(rest));
                    return "the camera will take " + rest;
                case "scan":
                    ZXing.Mobile.DeviceInputs.Codes.Enqueue(rest);
                    return "the scanner will see " + rest;
                case "sign":
                    UiThread.Invoke(() =>
                    {
                        var pad = Screen.Pages.SelectMany(p => Elements.Walk(p)).OfType<SignaturePad.Forms.SignaturePadView>().LastOrDefault() ?? throw new ArgumentException("no signature pad is shown");
                        // One fixed five-point zigzag stroke goes to the last signature pad found
                        // on any shown page, rather than a line drawn by a finger.
                        pad.AddStroke(new[] { new Point(10, 60), new Point(60, 20), new Point(110, 70), new Point(160, 30), new Point(210, 60) });
                    });
                    break;
                case "notify":
                    var parts = rest.Split('|');
                    var data = (parts.Length > 2 ? parts[2].Split(',') : new string[0]).Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
                    ActivityHost.Deliver<NORTALIX.Droid.Natives.FCMMessagingService>(new Firebase.Messaging.RemoteMessage("launcher", data, new Firebase.Messaging.RemoteMessage.Notification(parts[0], parts.Length > 1 ? parts[1] : "")));
                    break;
                case "open-notification":
                    ActivityHost.Tap(int.Parse(rest));
                    break;
                case "wait":
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                default:
                    return "unknown command; type help";
            }
            UiThread.WaitIdle(300);
            return "";
        }

        static void Tap(object target)
        {
            switch (target)
            {
                case Button button:
                    Enabled(button);
                    ((IButtonController)button).SendClicked();
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case Page tab:
                    ((TabbedPage)tab.Parent).CurrentPage = tab;
                    break;
                case Row row:
                    row.List.NotifyRowTapped(row.Index, row.Cell);
                    break;
                case Switch _:
                case CheckBox _:
                case XLabs.Forms.Controls.CheckBox _:
                    Toggle(target);
                    break;
                case View view:
                    for (Element element = view; element != null; element = element.Parent)
                    {
                        var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                        if (tap != null)
                        {
                            tap.SendTapped((View)element);
                            return;
                        }
                    }
                    if (view is Entry || view is Editor)
                        ((VisualElement)view).Focus();
                    break;
            }
        }

        static void Type(object target, string text)
        {
            Enabled(target);
            switch (target)
            {
                case Entry entry:
                    // The whole text is set at once and Completed is raised straight after,
                    // whereas the phone's keyboard changes Text key by key and raises Completed
                    // only on the return key.
                    entry.Text = text;
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.Text = text;
                    editor.SendCompleted();
                    break;
                case DatePicker date:
                    // The date is parsed from the typed text in the invariant culture instead of
                    // being chosen in a calendar dialog; text that does not parse throws.
                    date.Date = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new ArgumentException("that is not a text field");
            }
        }

        static void Pick(Picker picker, string item)
        {
            Enabled(picker);
            var items = Items(picker).ToList();
            var index = int.TryParse(item, out var n) ? n - 1 : items.IndexOf(item);
            if (index < 0 || index >= items.Count)
                throw new ArgumentException("the picker has no " + item);
            picker.SelectedIndex = index;
        }

        /// <summary>
        /// A disabled button, field, picker or switch takes no input, as on the phone.
        /// </summary>
        static void Enabled(object target)
        {
            if (target is VisualElement element && !element.IsEnabled)
                throw new ArgumentException("that is disabled");
        }

        static void Toggle(object target)
        {
            Enabled(target);
            switch (target)
            {
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    break;
                case XLabs.Forms.Controls.CheckBox check:
                    check.Checked = !check.Checked;
                    break;
                default:
                    throw new ArgumentException("that cannot be switched");
            }
        }
    }
}
