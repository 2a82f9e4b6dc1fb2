/*
 * Opens the device browser on a map search for a checkpoint's check-in coordinates, then leaves
 * this page right away. The constructor reads the latitude and longitude, formats them into a
 * query address, and starts the browser without awaiting it. It then closes the top popup and
 * replaces the app's main page with a new navigation stack rooted at DriverHome.
 */
namespace NORTALIX.Views
{
    using NORTALIX.Models;
    using NORTALIX.ViewModels;
    using Rg.Plugins.Popup.Services;
    using System;
    using System.Globalization;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewMap : ContentPage
    {
        // Variables declaration
        private ViewMapViewModel viewMapVM;
        public string webGoogleMapLink;

        public double LAT;
        public double LON;

        public ViewMap(CheckedPointModel checkpoint)
        {
            this.InitializeComponent();
            this.LAT = checkpoint.CheckinLatitude;
            this.LON = checkpoint.CheckinLongitude;
            // Invariant culture keeps a dot as the decimal mark, so 13.75 and 100.5 give
            // query=13.75,100.5; a comma-decimal culture would give 13,75,100,5.
            this.webGoogleMapLink = "https://www.google.com/maps/search/?api=1&query=" + this.LAT.ToString(CultureInfo.InvariantCulture) + "," + this.LON.ToString(CultureInfo.InvariantCulture);
            // Not awaited, so the popup close and root reset below run while the browser is still
            // opening.
            this.OpenBrowser(this.webGoogleMapLink);
            this.viewMapVM = new ViewMapViewModel();
            this.BindingContext = this.viewMapVM;
            PopupNavigation.Instance.PopAsync(true);
            // Replaces the whole navigation stack, so earlier pages and this page are no longer
            // reachable by back navigation.
            Application.Current.MainPage = new NavigationPage(new DriverHome());
        }

        protected override bool OnBackButtonPressed()
        {
            this.Navigation.PopAsync();
            return true;
        }
        public async Task OpenBrowser(string webGoogleMap)
        {
            // SystemPreferred uses the platform's in-app browser where one exists, styled with the
            // given toolbar and control colours.
            await Xamarin.Essentials.Browser.OpenAsync(webGoogleMapLink, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = Color.LightBlue,
                PreferredControlColor = Color.Violet
            });
        }
    }
}
