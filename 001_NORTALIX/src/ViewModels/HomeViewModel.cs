using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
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
                new SelectPointPopup(ActiveShipment, "ORG").Show(point => Application.Current.MainPage.Navigation.PushAsync(new LoadingConfirm(point)));
                return;
            }
            if (ShipmentNo == ActiveShipment?.ShipmentNo && ActiveShipment.ShipmentStatus == "INTRANSIT")
            {
                new SelectPointPopup(ActiveShipment, "DES").Show(point => Application.Current.MainPage.Navigation.PushAsync(new DeliveryConfirm(point)));
                return;
            }
            base.ViewMoreDetail(ShipmentNo);
        }
    }
}
