using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// Loading at the origin: check in, scan the shipping point, photos, foremen's signatures and
    /// the checker's name for one shipment.
    /// </summary>
    public class LoadingConfirmViewModel : BaseViewModel
    {
        public DriverShipmentModel Shipment { get; }

        public LoadingConfirmViewModel(DriverShipmentModel shipment)
        {
            Shipment = shipment;
        }
    }
}
