/*
 * Carries a SmartQ check-in request: token, channel and truck type ids as ints, request date as a
 * string, plate, phone, remark, delivery flag, contractor and shipment numbers.
 */
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class CheckInSmartQModel
    {
        public string token { get; set; }
        public int channelId { get; set; }
        public string requestDate { get; set; }        
        public int truckTypeId { get; set; }
        public string licensePlate { get; set; }
        public string phoneNo { get; set; }
        public string remark { get; set; }
        public bool isDelivery { get; set; }
        public string contractorName { get; set; }
        public List<string> shipmentNumbers { get; set; }

        /// <summary>
        /// shipmentNumbers starts empty, never null, after construction.
        /// </summary>
        public CheckInSmartQModel()
        {
            shipmentNumbers = new List<string>();
        }
    }
}
