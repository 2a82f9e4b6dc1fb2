using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// Origin photos and a signature for one shipment.
    /// </summary>
    public class TakePicturesViewModel : BaseViewModel
    {
        public DriverShipmentModel Shipment { get; }

        public TakePicturesViewModel(DriverShipmentModel shipment)
        {
            Shipment = shipment;
        }
    }
}
