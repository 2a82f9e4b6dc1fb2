/*
 * Shows the SmartQ booking page for a shipment in a web view and sends the driver back to the
 * SmartQ shipment list. That happens when the loaded address reports a failure, on hardware back,
 * or when the home image is tapped with exactly four pages on the stack. Each exit path runs the
 * same steps in order. It fetches the driver's SmartQ shipments by licence, removes two pages from
 * the navigation stack and pushes a new SmartQShipment page with the fetched list.
 */
namespace NORTALIX.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NORTALIX.Models;
    using NORTALIX.Services;
    using NORTALIX.ViewModels;
    using NORTALIX.Views.Popups;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewSmartQ : ContentPage
    {
        private ViewSmartQViewModel viewSmartQVM;
        /// <summary>
        /// Start implement the shipments service.
        /// </summary>
        private IShipmentService shipmentSvc = new ShipmentService();

        private CheckInSmartQModel checkInSmartQ = new CheckInSmartQModel();
        /// <summary>
        /// The booking model.
        /// </summary>
        private SMQBookingModel smqBooking = new SMQBookingModel();

        /// <summary>
        /// Address given to the web view in the constructor.
        /// </summary>
        public string webSmartQLink;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewSmartQ"/> class.
        /// </summary>
        /// <param name="shipment">DriverShipmentModel.</param>
        public ViewSmartQ(DriverShipmentModel shipment)
        {
            this.InitializeComponent();
            // The booking page of the shipment's channel, built as ViewSmartQDetail builds its own:
            // the query value joins shipment number and channel id with a "|".
            webSmartQLink = Settings.BaseURL + "SmartQ.html?id=" + shipment.ShipmentNo + "|" + shipment.DeliveryNotes.FirstOrDefault().ChannelId;
            this.webView.Source = webSmartQLink;
            this.viewSmartQVM = new ViewSmartQViewModel();
            this.BindingContext = this.viewSmartQVM;
        }

        private void webviewNavigating(System.Object sender, WebNavigatingEventArgs e)
        {
            this.labelLoading.IsVisible = true;
        }

        private void webviewNavigated(System.Object sender, WebNavigatedEventArgs e)
        {
            this.labelLoading.IsVisible = false;
            // Ordinal, case-sensitive match: an address containing the uppercase text FALSE
            // anywhere, query included, triggers the alert and the return to the list.
            if (e.Url.Contains("FALSE"))
            {
                // The alert is pushed without awaiting it, so the navigation steps below run while
                // it opens.
                PopupNavigation.Instance.PushAsync(new ConfirmDialog(this.viewSmartQVM.Resources["Warning"], this.viewSmartQVM.Resources["NotFineQueue"], "ALERT"), true);
                IEnumerable<DriverShipmentModel> shipments = new List<DriverShipmentModel>();
                shipments = this.shipmentSvc.GetSmartQ(Settings.DriverLicense);
                // The indexes are taken after each removal. With pages [P0, P1, P2, P3], the first
                // call removes P3, the stack drops to three, and Count - 2 then picks P1, leaving
                // P0 and P2 before SmartQShipment is pushed.
                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1]);
                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
                this.Navigation.PushAsync(new SmartQShipment(shipments));
            }
        }
        protected override void OnAppearing()
        {
            // Hides the navigation bar's back arrow, so leaving the page goes through the handlers
            // here.
            NavigationPage.SetHasBackButton(this, false);
        }
        protected override bool OnBackButtonPressed()
        {
            IEnumerable<DriverShipmentModel> shipments = new List<DriverShipmentModel>();
            shipments = this.shipmentSvc.GetSmartQ(Settings.DriverLicense);
            this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1]);
            this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
            this.Navigation.PushAsync(new SmartQShipment(shipments));
            // True stops the platform's default back handling, which would otherwise also pop a
            // page.
            return true;
        }
        void ImgHome_Tapped(System.Object sender, System.EventArgs e)
        {
            // Disabled for the duration of the handler and enabled again at its end.
            this.ImgBackButton.IsEnabled = false;
            IEnumerable<DriverShipmentModel> shipments = new List<DriverShipmentModel>();
            // Only a four-page stack triggers the return; any other depth makes the tap do
            // nothing.
            if (this.Navigation.NavigationStack.Count == 4)
            {
                shipments = this.shipmentSvc.GetSmartQ(Settings.DriverLicense);
                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1]);
                this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
                this.Navigation.PushAsync(new SmartQShipment(shipments));
            }
            this.ImgBackButton.IsEnabled = true;
        }
    }
}
