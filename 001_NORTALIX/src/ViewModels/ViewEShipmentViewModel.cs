using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The e-shipment page of one shipment.
    /// </summary>
    public class ViewEShipmentViewModel : BaseViewModel
    {
        public DriverShipmentModel Shipment { get; }

        public string ShipmentNo => Shipment.ShipmentNo;

        public ViewEShipmentViewModel(DriverShipmentModel shipment)
        {
            Shipment = shipment;
        }
    }
}
