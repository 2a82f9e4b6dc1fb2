using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// DriverHome's Delivery tab: the signed-in driver's on-hand shipments, split into the active
    /// one and the queue and totalled as ShipmentViewModel does.
    /// </summary>
    public class HomeViewModel : ShipmentViewModel
    {
        public HomeViewModel() : base(new ShipmentService().GetOnHand(Settings.DriverLicense), "")
        {
        }

        /// <summary>
        /// The active shipment's step: at the origin (CONFIRM, LOADING) the driver chooses the
        /// shipping point and confirms loading there; any other shipment opens its delivery notes.
        /// In transit (INTRANSIT), the driver chooses the ship-to and delivers there.
        /// </summary>
        protected override void ViewMoreDetail(string ShipmentNo)
        {
            if (ShipmentNo == ActiveShipment?.ShipmentNo && (ActiveShipment.ShipmentStatus == "CONFIRM" || ActiveShipment.ShipmentStatus == "LOADING"))
            {
                PopupNavigation.Instance.PushAsync(new SelectPointPopup(ActiveShipment, "ORG"));
                // One answer per popup: a popup closed without a choice leaves no handler behind.
                MessagingCenter.Unsubscribe<SelectPointPopup, DriverShipmentModel>((App)Application.Current, "SelectedPointORG");
                MessagingCenter.Subscribe<SelectPointPopup, DriverShipmentModel>((App)Application.Current, "SelectedPointORG", (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<SelectPointPopup, DriverShipmentModel>((App)Application.Current, "SelectedPointORG");
                    Application.Current.MainPage.Navigation.PushAsync(new LoadingConfirm(arg));
                });
                return;
            }
            if (ShipmentNo == ActiveShipment?.ShipmentNo && ActiveShipment.ShipmentStatus == "INTRANSIT")
            {
                PopupNavigation.Instance.PushAsync(new SelectPointPopup(ActiveShipment, "DES"));
                MessagingCenter.Unsubscribe<SelectPointPopup, DriverShipmentModel>((App)Application.Current, "SelectedPointDES");
                MessagingCenter.Subscribe<SelectPointPopup, DriverShipmentModel>((App)Application.Current, "SelectedPointDES", (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<SelectPointPopup, DriverShipmentModel>((App)Application.Current, "SelectedPointDES");
                    Application.Current.MainPage.Navigation.PushAsync(new DeliveryConfirm(arg));
                });
                return;
            }
            base.ViewMoreDetail(ShipmentNo);
        }
    }
}
