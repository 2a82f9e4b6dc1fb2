using System.Linq;
using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The switch of a delivery note to the ship-to its ShipToAlt points at.
    /// </summary>
    public class SwitchingViewModel : BaseViewModel
    {
        public DriverShipmentModel Shipment { get; }

        /// <summary>
        /// The note switched: the first of the notes given, null when none is.
        /// </summary>
        public DeliveryNoteModel DeliveryNote { get; }

        public SwitchingViewModel(DriverShipmentModel shipment)
        {
            Shipment = shipment;
            DeliveryNote = shipment.DeliveryNotes.FirstOrDefault();
        }
    }
}
