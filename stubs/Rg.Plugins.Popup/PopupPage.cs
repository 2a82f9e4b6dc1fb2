// Stand-in for Rg.Plugins.Popup's PopupPage: a page shown over the current page by PopupNavigation.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// A popup lets the back key close it unless it overrides this to keep it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
