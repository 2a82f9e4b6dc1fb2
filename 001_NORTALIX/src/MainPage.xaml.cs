/*
 * Start page that lays out its XAML, keeps a LoginViewModel instance, and keeps the
 * viewBadInternet element sized to the whole page.
 */
using NORTALIX.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Animations;
using DRIVEL.Resources;
using NORTALIX.Services;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace NORTALIX
{
    public partial class MainPage : ContentPage
    {
        LoginViewModel loginVM;

        public MainPage()
        {
            InitializeComponent();

            loginVM = new LoginViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs after base sizing on every new allocation, for example a rotation, so the
            // viewBadInternet element always covers the page's current width and height.
            viewBadInternet.WidthRequest = width;
            viewBadInternet.HeightRequest = height;
        }
    }
}
