/*
 * Renders IconView as a native ImageView showing the drawable resource named by Source, tinted
 * with the Foreground color. The native control is created once, when the first element is
 * attached. The bitmap is rebuilt on each element change and whenever Source or Foreground
 * changes, and never after disposal.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Widget;
using NORTALIX.Crosses;
using Rg.Plugins.Popup.Extensions;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace NORTALIX.Droid.Natives
{
    class IconViewRenderer : ViewRenderer<IconView, ImageView>
    {
        private bool _isDisposed = false;

        public IconViewRenderer()
        {
            AutoPackage = false;
        }

        /// <summary>
        /// The flag makes repeated Dispose calls reach the base only once and stops later updates
        /// from touching disposed resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;
            _isDisposed = true;

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<IconView> e)
        {
            base.OnElementChanged(e);
            // A null old element means this is the first attachment, the only time a native
            // ImageView is created.
            if (e.OldElement == null)
            {
                SetNativeControl(new ImageView(Context));
            }
            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == IconView.SourceProperty.PropertyName)
            {
                UpdateBitmap();
            }
            else if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
            {
                UpdateBitmap();
            }
        }

        private void UpdateBitmap(IconView previous = null)
        {
            // An empty or whitespace Source leaves the current image unchanged.
            if (!_isDisposed && !string.IsNullOrWhiteSpace(Element.Source))
            {
                
                // Mutate gives this drawable its own state, so the color filter does not tint
                // other users of the same resource.
                Drawable icon = this.Resources.GetDrawable(Element.Source).Mutate();

                // With the same color as multiplier and adder, each channel becomes
                // src*color+color clamped, which pushes the icon toward the foreground color.
                icon.SetColorFilter(new LightingColorFilter(Element.Foreground.ToAndroid(), Element.Foreground.ToAndroid()));
                icon.Alpha = Element.Foreground.ToAndroid().A;

                Control.SetImageDrawable(icon);
                ((IVisualElementController)Element).NativeSizeChanged();
            }
        }
    }
}
