/*
 * Carries one booking record as plain strings, including its date and time kept as text, with each
 * property left null until a caller assigns it.
 */
namespace NORTALIX.Models
{
    public class SMQBookingModel
    {
        public string ShipmentNo { get; set; }
        public string ChannelId { get; set; }
        public string ChannelName { get; set; }
        public string RequestId { get; set; }
        public string ReservedNo { get; set; }
        public string BookingDate { get; set; }
        public string BookingTime { get; set; }
        public string TruckLicense { get; set; }
        public string DriverCode { get; set; }

        public SMQBookingModel()
        {
        }
    }
}
