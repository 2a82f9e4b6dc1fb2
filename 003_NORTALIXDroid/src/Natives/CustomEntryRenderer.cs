/*
 * Replaces the Android renderer of every Entry in the app, removing the native background and
 * setting margins and padding to zero so entries show no platform decoration or extra spacing.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using NORTALIX.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(NORTALIX.Droid.Natives.CustomEntryRenderer))]
namespace NORTALIX.Droid.Natives
{
    public class CustomEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Styling is applied when the renderer is first attached, not when it is switched to
            // another element.
            if (e.OldElement == null)
            {
                Control.Background = null;
                ViewGroup.MarginLayoutParams marginParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                marginParams.SetMargins(0, 0, 0, 0);

                this.LayoutParameters = marginParams;
                Control.LayoutParameters = marginParams;
                Control.SetPadding(0, 0, 0, 0);
                this.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
