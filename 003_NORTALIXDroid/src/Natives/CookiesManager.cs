/*
 * Removes every cookie from the Android WebView cookie store when shared code calls Clear through
 * ICookiesManager.
 */
using Android.Webkit;
using NORTALIX.Crosses;

[assembly: Xamarin.Forms.Dependency(typeof(NORTALIX.Droid.Natives.CookiesManager))]
namespace NORTALIX.Droid.Natives
{
    public class CookiesManager: ICookiesManager
    {
        public void Clear()
        {
            CookieManager instance = CookieManager.Instance;
            instance.RemoveAllCookie();
        }
    }
}
