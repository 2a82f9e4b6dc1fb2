// Stand-in for Android's WebView engine: a WebView on a shown page loads its source over HTTP
// (following redirects, keeping cookies) and raises Navigating and Navigated as the phone does.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Android.StandIn
{
    /// <summary>
    /// Follow loads each WebView in a shown tree when it is first seen and whenever its Source
    /// changes. HTML sources give readable text and Navigated at once. URLs are fetched with shared
    /// cookies, raising Navigating before each request, redirects included (Cancel stops), and then
    /// one Navigated, with Failure on an error status or an exception.
    /// </summary>
    public static class WebPages
    {
        static CookieContainer cookies = new CookieContainer();

        static readonly ConditionalWeakTable<WebView, Loaded> loaded = new ConditionalWeakTable<WebView, Loaded>();

        class Loaded
        {
            public WebViewSource Source;
            public string Url;
            public string Text;
        }

        public static void ClearCookies()
        {
            cookies = new CookieContainer();
        }

        /// <summary>
        /// The address and the readable text of what the WebView shows, or null before it loads.
        /// </summary>
        public static (string Url, string Text)? Content(WebView view)
        {
            return loaded.TryGetValue(view, out var page) && page.Text != null ? (page.Url, page.Text) : ((string, string)?)null;
        }

        internal static void Follow(Element root)
        {
            foreach (var view in Elements.Walk(root).OfType<WebView>())
            {
                if (!loaded.TryGetValue(view, out var page))
                {
                    page = new Loaded();
                    loaded.Add(view, page);
                    view.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == WebView.SourceProperty.PropertyName)
                            Load(view, page);
                    };
                }
                if (page.Source != view.Source)
                    Load(view, page);
            }
        }

        static async void Load(WebView view, Loaded page)
        {
            page.Source = view.Source;
            IWebViewController controller = view;
            if (view.Source is HtmlWebViewSource html)
            {
                page.Url = html.BaseUrl;
                page.Text = Readable(html.Html);
                controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, view.Source, html.BaseUrl, WebNavigationResult.Success));
                return;
            }
            if (!(view.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url))
                return;
            var url = source.Url;
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = cookies }))
            {
                for (int hop = 0; hop < 10; hop++)
                {
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                    controller.SendNavigating(navigating);
                    if (navigating.Cancel)
                        return;
                    var result = WebNavigationResult.Success;
                    try
                    {
                        var response = await client.GetAsync(url);
                        if (response.Headers.Location != null)
                        {
                            url = new Uri(new Uri(url), response.Headers.Location).ToString();
                            continue;
                        }
                        page.Text = Readable(await response.Content.ReadAsStringAsync());
                        if (!response.IsSuccessStatusCode)
                            result = WebNavigationResult.Failure;
                    }
                    catch (Exception e)
                    {
                        page.Text = e.Message;
                        result = WebNavigationResult.Failure;
                    }
                    page.Url = url;
                    controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
                    return;
                }
            }
        }

        static string Readable(string html)
        {
            // Script and style blocks are removed without being run, so the text reflects only the
            // served HTML, unlike Android's WebView, which runs the page's JavaScript.
            var text = Regex.Replace(html ?? "", "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<br\\s*/?>|</(p|div|tr|h[1-6]|li|table)>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", " ");
            text = WebUtility.HtmlDecode(text);
            return string.Join("\n", text.Split('\n').Select(l => Regex.Replace(l, "\\s+", " ").Trim()).Where(l => l.Length > 0));
        }
    }
}
