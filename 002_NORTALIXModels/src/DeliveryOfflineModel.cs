namespace NORTALIX.Models
{
    /// <summary>
    /// Small per-delivery snapshot holding only the fields listed here.
    /// </summary>
    public class DeliveryOfflineModel
    {
        public string ShipmentNo { get; set; }
        public string DeliveryNo { get; set; }
        public string DeliveryStatus { get; set; }
        public string ShipToCode { get; set; }
        public string ShipToName { get; set; }
        public string ShipToAddr { get; set; }
    }
}
