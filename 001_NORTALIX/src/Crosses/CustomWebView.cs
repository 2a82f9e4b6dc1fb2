/*
 * Extends WebView with a bindable EvaluateJavascript delegate that takes a script string and
 * returns its result asynchronously. The property binds OneWayToSource, so the value flows from
 * the control out to whatever is bound to it. Its default is null until something assigns it.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace NORTALIX.Crosses
{
    public class CustomWebView : WebView
    {
        public static BindableProperty EvaluateJavascriptProperty =
            BindableProperty.Create(nameof(EvaluateJavascript),
                                    typeof(Func<string, Task<string>>),
                                    typeof(CustomWebView),
                                    null,
                                    BindingMode.OneWayToSource);

        public Func<string, Task<string>> EvaluateJavascript
        {
            get
            {
                return (Func<string, Task<string>>)this.GetValue(EvaluateJavascriptProperty);
            }

            set
            {
                this.SetValue(EvaluateJavascriptProperty, value);
            }
        }
    }

}
