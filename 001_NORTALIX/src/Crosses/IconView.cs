/*
 * Declares two bindable properties for an icon view: Source, a string that defaults to null, and
 * Foreground, a Color that defaults to Color.Default.
 */
using Xamarin.Forms;

namespace NORTALIX.Crosses
{
    /// <summary>
    /// An icon drawn from a drawable resource, tinted with the Foreground colour.
    /// </summary>
    public class IconView : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(IconView), default(string));

        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), Color.Default);

        public string Source
        {
            // Reads from the BindableProperty store rather than a field, so a value set by a
            // binding or a style is the one returned.
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Color Foreground
        {
            get { return (Color)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
    }
}
