/*
 * Declares returning goods for one delivery note or for a whole driver shipment.
 */
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface IReturnService
    {
        bool ReturnGoods( DeliveryNoteModel ReturnGoods );
        bool AllReturnGoods(DriverShipmentModel driverShipment);
    }
}
