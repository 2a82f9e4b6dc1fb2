using NORTALIX.Services;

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
    }
}
