namespace NORTALIX.Models
{
    /// <summary>
    /// An alternative ship-to point that a delivery note can be switched to.
    /// </summary>
    public class ShipToAltModel
    {
        public string ShipToCode { get; set; }

        public string ShipToName { get; set; }

        public string FullAddress { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
