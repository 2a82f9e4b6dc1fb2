namespace NORTALIX.Models
{
    /// <summary>
    /// One who signs for delivery notes at a ship-to.
    /// </summary>
    public class ShipperModel
    {
        public string DeliveryNo { get; set; }

        public string SignerName { get; set; }
    }
}
