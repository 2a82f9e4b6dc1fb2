/*
 * Holds one location trace point: time, driver and truck licence, shipment, latitude, longitude,
 * altitude, accuracy, speed and direction, plus address text.
 */
using System;

namespace NORTALIX.Models
{
    public class GeoLocationModel
    {
        public DateTime TraceDate { get; set; }

        public string DriverLicense { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        public float Accuracy { get; set; }

        public float TruckSpeed { get; set; }

        public float Direction { get; set; }

        public string TruckLicense { get; set; }

        public string ShipmentNo { get; set; }

        /// <summary>
        /// The Geo address fields are plain strings, not filled from the coordinates here.
        /// </summary>
        public string GeoAddress { get; set; }

        public string GeoDistrict { get; set; }

        public string GeoProvince { get; set; }

        public string GeoPostCode { get; set; }

    }

}
