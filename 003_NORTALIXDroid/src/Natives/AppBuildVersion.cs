/*
 * Reads the installed package's version name, version code and last package-name segment once,
 * when the object is created, and returns those cached values through IBuildVersion as a
 * Xamarin.Forms dependency. CloseApplication uses that segment to open a store page, then ends the
 * process. LocationSourceSettings hands off to MainActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using NORTALIX.Crosses;
using Plugin.CurrentActivity;
using System;
using System.Linq;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(NORTALIX.Droid.Natives.AppBuildVersion))]
namespace NORTALIX.Droid.Natives
{
    public class AppBuildVersion : IBuildVersion
    {
        private Android.Content.PM.PackageInfo _appInfo;
        private string _appCountry;

        public AppBuildVersion()
        {
            Context context = global::Android.App.Application.Context;
            this._appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            // The country is the text after the final dot, so a package name "a.b.c.xy" gives
            // "xy".
            this._appCountry = _appInfo.PackageName.Split('.').Last();
        }

        public string GetVersionNumber()
        {
            return _appInfo.VersionName;
        }

        public string GetBuildNumber()
        {
            return _appInfo.VersionCode.ToString();
        }

        public string GetAppCountry()
        {
            return _appCountry;
        }

        public void CloseApplication()
        {
            try
            {
                // The market scheme needs a store app; when no activity can handle it, the catch
                // opens the same listing as a web page instead.
                Device.OpenUri(new Uri("market://details?id=com.torrelix.drivel." + _appCountry));
            }
            catch (global::Android.Content.ActivityNotFoundException ex)
            {
                Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=com.torrelix.drivel." + _appCountry));
            }
            // The process is killed after either branch, but only if the fallback open does not
            // throw.
            global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
        }

        public void LocationSourceSettings()
        {
            // The cast throws InvalidCastException if the current Forms context is not a
            // MainActivity.
            MainActivity mainActivity = (MainActivity)Forms.Context;
            
            mainActivity.LocationSourceSettings();
        }
    }
}
