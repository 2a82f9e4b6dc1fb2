// Stands in for Xamarin.Essentials.MainThread of the Xamarin.Essentials package: the UI thread
// is Xamarin.Forms' own.
using System;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
