/*
 * Holds a CDAS booking as strings: shipment, plant, card number, queue, status and driver code.
 */
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class CDASBookingModel
    {
        public string ShipmentNo { get; set; }
        public string PlantNo { get; set; }
        public string CardNo { get; set; }
        public string Queue { get; set; }
        public string Status { get; set; }
        public string DriverCode { get; set; }
    }
}
