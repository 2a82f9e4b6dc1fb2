/*
 * Shows a shipment's queue detail web page in a WebView, with a loading label while it loads. It
 * raises screen brightness to full while the page is visible and restores the level saved when the
 * page appeared.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NORTALIX.Models;
using NORTALIX.ViewModels;
using System.Linq;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewSmartQDetail : ContentPage
    {
        ViewSmartQDetailViewModel viewSmartQDetailVM;
        public string webSmartQLink;
        public string channelId;
        public string shipmentNo;
        public float savedBrightness;
        public ViewSmartQDetail(DriverShipmentModel shipment )
        {
            InitializeComponent();

            // The shipment needs at least one delivery note; the first note's ChannelId is used.
            channelId = shipment.DeliveryNotes.FirstOrDefault().ChannelId;
            shipmentNo = shipment.ShipmentNo;

            // For shipment S1 and channel C2 the address is BaseURL followed by
            // SmartqDetail.html?id=S1|C2.
            webSmartQLink = Settings.BaseURL + "SmartqDetail.html?id=" + shipmentNo + "|" + channelId;

            webView.Source = webSmartQLink;

            viewSmartQDetailVM = new ViewSmartQDetailViewModel();

            this.BindingContext = viewSmartQDetailVM;


        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            this.labelLoading.IsVisible = true;
        }
        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            this.labelLoading.IsVisible = false;

        }



        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync();
            DependencyService.Get<IBrightnessService>().SetBrightness(savedBrightness);
            // Returning true stops the default back handling, so the page is popped here;
            // brightness is restored both here and in OnDisappearing.
            return true;
        }

        protected override void OnAppearing()
        {
            var brightness = DependencyService.Get<IBrightnessService>();
            // The level is saved before being forced to 1f so it can be put back later.
            savedBrightness = brightness.GetBrightness();
            brightness.SetBrightness(1f);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            //bring the brightness back to the level back whe started
            DependencyService.Get<IBrightnessService>().SetBrightness(savedBrightness);
        }
    }
}
