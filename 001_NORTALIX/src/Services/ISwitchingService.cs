/*
 * Declares awaited switching operations for one delivery note at a latitude and longitude or for a
 * whole shipment, and a lookup of ShipToAltModel entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface ISwitchingService
    {
        Task<string> UpdateDeliverySwitching(DeliveryNoteModel delivery, double latitude, double longitude);

        Task<string> UpdateSwitching(DriverShipmentModel shipment);

        Task<List<ShipToAltModel>> GetShipToSwitching(string ShippingCode, string ShipToCode);
    }
}
