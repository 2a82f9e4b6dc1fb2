/*
 * Reads and sets the brightness of the current activity's window, registered as a Xamarin.Forms
 * dependency for IBrightnessService. Both methods cast Forms.Context to an Activity, so they need
 * an activity context.
 */
using System;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(NORTALIX.Droid.AndroidBrightnessService))]
namespace NORTALIX.Droid
{
    public class AndroidBrightnessService : IBrightnessService
    {
        [Obsolete]
        public float GetBrightness()
        {
            var window = ((Android.App.Activity)Forms.Context).Window;
            return window.Attributes.ScreenBrightness;
        }

        [Obsolete]
        public void SetBrightness(float brightness)
        {
            var window = ((Android.App.Activity)Forms.Context).Window;
            // The attributes are copied into a new object and assigned back, because the window
            // applies changed attributes only when they are assigned.
            var attributes = new Android.Views.WindowManagerLayoutParams();
            attributes.CopyFrom(window.Attributes);
            attributes.ScreenBrightness = brightness;
            window.Attributes = attributes;
        }
    }
}
