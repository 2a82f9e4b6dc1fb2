using NORTALIX.ViewModels;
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
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["TakePictures"], null, () =>
            {
                if (shipments.ActiveShipment != null)
                    Navigation.PushAsync(new TakePictures(shipments.ActiveShipment));
            }));
        }
    }
}
