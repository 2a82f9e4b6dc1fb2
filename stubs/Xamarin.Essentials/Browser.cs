// Stands in for Xamarin.Essentials.Browser and its launch options of the Xamarin.Essentials
// package: the URL goes to the phone's browser through Xamarin.Forms' Device.OpenUri.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public enum BrowserTitleMode
    {
        Show
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }

        public BrowserTitleMode TitleMode { get; set; }

        public System.Drawing.Color? PreferredToolbarColor { get; set; }

        public System.Drawing.Color? PreferredControlColor { get; set; }
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri, BrowserLaunchOptions options)
        {
#pragma warning disable CS0618 // Device.OpenUri is the phone's "open this URL" here.
            Device.OpenUri(new Uri(uri));
#pragma warning restore CS0618
            return Task.FromResult(true);
        }
    }
}
