// Stand-in for Android.Views, Android.Widget and Android.Graphics of Mono.Android: the native
// views the renderers create; nothing is drawn.
using System;
using Android.Content;
using Android.StandIn;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Content.Res.Resources Resources => Context?.Resources ?? Content.Res.Resources.Instance;

        public Graphics.Drawables.Drawable Background { get; set; }

        /// <summary>
        /// The view starts with match-parent width and wrap-content height, while an Android view
        /// has no layout parameters until it is added to a parent.
        /// </summary>
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-1, -2);

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(LayoutParams source) : base(source?.Width ?? -1, source?.Height ?? -2)
            {
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display
    {
        public void GetMetrics(Util.DisplayMetrics metrics)
        {
            // The values are always the same and ScaledDensity is left as it was, whereas Android
            // fills the metrics from the real display.
            metrics.WidthPixels = 1080;
            metrics.HeightPixels = 1920;
            metrics.Density = 3;
        }
    }

    public class WindowManagerLayoutParams
    {
        /// <summary>
        /// -1: the window follows the system brightness.
        /// </summary>
        public float ScreenBrightness { get; set; } = -1;

        public void CopyFrom(WindowManagerLayoutParams source)
        {
            ScreenBrightness = source.ScreenBrightness;
        }
    }

    public class Window
    {
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        /// <summary>
        /// The window keeps its own copy; changes apply through the setter.
        /// </summary>
        public WindowManagerLayoutParams Attributes
        {
            get
            {
                // Android's getter returns the window's own object, so changes to it show in later
                // reads even before they are set back; here each read is a fresh copy.
                var copy = new WindowManagerLayoutParams();
                copy.CopyFrom(attributes);
                return copy;
            }
            set
            {
                attributes = new WindowManagerLayoutParams();
                attributes.CopyFrom(value);
                Screen.Say("screen brightness " + (value.ScreenBrightness < 0 ? "system" : Math.Round(value.ScreenBrightness * 100) + "%"));
            }
        }
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class ImageView : Views.View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Graphics.Drawables.Drawable Drawable { get; private set; }

        public void SetImageDrawable(Graphics.Drawables.Drawable drawable) => Drawable = drawable;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static implicit operator int(Color color) => (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(int mul, int add)
        {
            Mul = mul;
            Add = add;
        }

        public int Mul { get; }
        public int Add { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; } = 255;

        public ColorFilter ColorFilter { get; private set; }

        public Drawable Mutate() => this;

        public void SetColorFilter(ColorFilter filter) => ColorFilter = filter;
    }
}
