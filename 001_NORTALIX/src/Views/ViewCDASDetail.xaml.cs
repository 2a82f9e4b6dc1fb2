/*
 * Shows a shipment's detail web page, loaded from a URL built from the shipment number, plant code
 * and shipping code. It raises screen brightness to full while the page is shown and restores the
 * earlier level when the user leaves.
 */
using NORTALIX.Models;
using NORTALIX.ViewModels;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewCDASDetail : ContentPage
    {
        ViewSmartQDetailViewModel viewCDASDetailVM;
        public string webCDASQLink;
        public string plantCode;
        public string shipmentNo;
        public string shippingCode;
        /// <summary>
        /// Brightness (0 to 1) captured on appearing and restored on back and on disappearing.
        /// </summary>
        public float savedBrightness;
        public ViewCDASDetail(DriverShipmentModel shipment)
        {
            InitializeComponent();
            // Requires at least one delivery note with at least one item.
            plantCode = shipment.DeliveryNotes[0].Items.FirstOrDefault().PlantCode;
            shipmentNo = shipment.ShipmentNo;
            shippingCode = shipment.DeliveryNotes.FirstOrDefault().ShippingCode;
            // For example, shipment "100", plant "P1" and code "C9" give the id "100|P1|C9".
            string id = shipmentNo + "|" + plantCode + "|" + shippingCode;

            webCDASQLink = Settings.BaseURL + "CdasqDetail.html?id=" + id;
            webView.Source = webCDASQLink;
            viewCDASDetailVM = new ViewSmartQDetailViewModel();
            BindingContext = viewCDASDetailVM;
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
             // Shown while a page loads and hidden again when navigation completes.
             labelLoading.IsVisible = true;
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            labelLoading.IsVisible = false;
        }
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync(); 
            var brightness = DependencyService.Get<IBrightnessService>();
            brightness.SetBrightness(savedBrightness);
            return true;
        }
        protected override void OnAppearing()
        {
            var brightness = DependencyService.Get<IBrightnessService>();
            //current brightness
            //(0f to 1f)
            savedBrightness = brightness.GetBrightness();
            // Forces full brightness after the previous level has been saved, so it can be
            // restored.
            brightness.SetBrightness(1f);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            var brightness = DependencyService.Get<IBrightnessService>();
            brightness.SetBrightness(savedBrightness);
        }
    }
}
