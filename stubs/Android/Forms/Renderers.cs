// Stand-in for the renderer classes of Xamarin.Forms.Platform.Android that the head derives from:
// the console screen draws the Forms elements itself, so these only hold the element and the view.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        public ViewRenderer() : base(global::Android.App.Application.Context)
        {
        }

        protected bool AutoPackage { get; set; } = true;

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public void SetElement(TView element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// This stub only stores the control, unlike Xamarin.Forms, which also adds it to the
        /// renderer as a child view.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color)
        {
            return new global::Android.Graphics.Color((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }

    public static class ResourceManager
    {
        /// <summary>
        /// Every name gives a new empty Drawable in this stub, unlike Xamarin.Forms, which looks
        /// the name up in the app's drawable resources.
        /// </summary>
        public static global::Android.Graphics.Drawables.Drawable GetDrawable(this global::Android.Content.Res.Resources resources, string name)
        {
            return new global::Android.Graphics.Drawables.Drawable();
        }
    }
}
