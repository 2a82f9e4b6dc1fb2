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

namespace NORTALIX.Views
{
    /// <summary>
    /// The driver's hub, opened after login and after each step of a shipment: a tab for each page
    /// that needs no shipment, and toolbar entries for the pages that act on the active shipment.
    /// </summary>
    public class DriverHome : TabbedPage
    {
        public DriverHome()
        {
            Title = Settings.DriverName;
            var delivery = new Shipment(Navigation);
            Children.Add(delivery);
            var shipments = (ShipmentViewModel)delivery.BindingContext;
            // Loading queues: the Check-in tab and the queue-booking page.
            Children.Add(new MenuCheckIn());
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["QueueBooking"], null, () => Navigation.PushAsync(new QueueBooking())));
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["TakePictures"], null, () =>
            {
                if (shipments.ActiveShipment != null)
                    Navigation.PushAsync(new TakePictures(shipments.ActiveShipment));
            }));

            // Reports: the Report tab, abnormality and e-book on the toolbar, the video trailer.
            Children.Add(new SummaryReport());
            Children.Add(new DriverProfile());
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["Abnormality"], null, () => Navigation.PushAsync(new Abnormality())));
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["EBook"], null, () => Navigation.PushAsync(new EBookDelivery())));
            Appearing += ShowVideoTrailer;

            // Switch a ship-to of the active shipment, navigate to an on-hand point, the route map.
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["Switching"], null, () => OpenSwitching(shipments)));
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["Navigate"], null, () => OpenNavigation(shipments.OnHandShipments)));
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["RouteMap"], null, () =>
            {
                if (shipments.ActiveShipment != null)
                    Navigation.PushAsync(new RouteNavigator(shipments.ActiveShipment.ShipmentStatus == "INTRANSIT" ? shipments.ActiveShipment.CheckedShipto : shipments.ActiveShipment.CheckedOrigin));
            }));
        }

        /// <summary>
        /// The shipment's ship-to points; for the one chosen, the server's alternative ship-tos with
        /// their distance from the driver's position; the notes pointed at the one chosen there
        /// ("SwichingPopup", from a listed or a typed ship-to) open the Switching page.
        /// </summary>
        void OpenSwitching(ShipmentViewModel shipments)
        {
            var shipment = shipments.ActiveShipment;
            if (shipment == null)
                return;
            var app = (App)Application.Current;
            new SelectPointPopup(shipment, "SWT").Show(async point =>
            {
                var note = point.DeliveryNotes.First();
                var position = await Geolocation.GetLastKnownLocationAsync();
                if (position == null)
                {
                    await DisplayAlert(shipments.Resources["Warning"], shipments.Resources["AllowPosition"], shipments.Resources["Ok"]);
                    return;
                }
                var alternatives = await new SwitchingService().GetShipToSwitching(note.ShippingCode, note.ShipToCode);
                MessagingCenter.Unsubscribe<SwitchingPopup, DriverShipmentModel>(app, "SwichingPopup");
                MessagingCenter.Subscribe<SwitchingPopup, DriverShipmentModel>(app, "SwichingPopup", (popup, notes) =>
                {
                    MessagingCenter.Unsubscribe<SwitchingPopup, DriverShipmentModel>(app, "SwichingPopup");
                    Application.Current.MainPage.Navigation.PushAsync(new Switching(notes));
                });
                await PopupNavigation.Instance.PushAsync(new SwitchingPopup(point, alternatives, position.Latitude, position.Longitude));
            });
        }

        /// <summary>
        /// The ship-to points of the on-hand shipments; ViewMap opens the one chosen in the
        /// phone's browser and brings a fresh DriverHome.
        /// </summary>
        void OpenNavigation(List<DriverShipmentModel> onHand)
        {
            new SelectPointPopup(onHand).Show(point =>
            {
                var note = point.DeliveryNotes.First();
                new ViewMap(new CheckedPointModel { LocationCode = note.ShipToCode, LocationName = note.ShipToName, CheckinLatitude = note.ShipToLatitude, CheckinLongitude = note.ShipToLongitude });
            });
        }

        /// <summary>
        /// Shows the video trailer once after a sign-in (which clears LastVideoPlay) when the
        /// driver's account asks for it, and records when it was shown.
        /// </summary>
        void ShowVideoTrailer(object sender, EventArgs e)
        {
            if (Equals(App.GetApplicationProperty(App.IsVideoTrailer), true) && string.IsNullOrEmpty(Settings.LastVideoPlay))
            {
                Settings.LastVideoPlay = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                PopupNavigation.Instance.PushAsync(new VideoTrailerDialog());
            }
        }
    }
}
