// Stand-in for Rg.Plugins.Popup's PopupPage: a page shown over the current page by PopupNavigation.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
