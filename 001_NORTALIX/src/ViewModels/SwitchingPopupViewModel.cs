using System.Collections.Generic;
using System.Linq;
using NORTALIX.Models;
using Xamarin.Essentials;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The ship-tos a shipment's notes can be switched to, each with its distance from the driver.
    /// </summary>
    public class SwitchingPopupViewModel : BaseViewModel
    {
        public DriverShipmentModel Shipment { get; }

        public List<CheckedPointModel> CheckPoints { get; }

        /// <summary>
        /// The alternatives in the server's order; Distance is the straight-line kilometres from
        /// the driver's position, to two decimals.
        /// </summary>
        public SwitchingPopupViewModel(DriverShipmentModel shipment, List<ShipToAltModel> shipTo, double latitude, double longitude)
        {
            Shipment = shipment;
            CheckPoints = shipTo.Select(alt => new CheckedPointModel
            {
                ShipmentNo = shipment.ShipmentNo,
                LocationType = "ShipTo",
                LocationCode = alt.ShipToCode,
                LocationName = alt.ShipToName,
                LocationAddr = alt.FullAddress,
                CheckinLatitude = alt.Latitude,
                CheckinLongitude = alt.Longitude,
                Distance = System.Math.Round(Location.CalculateDistance(latitude, longitude, alt.Latitude, alt.Longitude, DistanceUnits.Kilometers), 2)
            }).ToList();
        }

        /// <summary>
        /// The ship-to points of several shipments (no position, so no distance); a tapped point
        /// takes the notes of all of them that go there.
        /// </summary>
        public SwitchingPopupViewModel(List<DriverShipmentModel> shipments)
        {
            Shipment = new DriverShipmentModel { DeliveryNotes = shipments.SelectMany(s => s.DeliveryNotes).ToList() };
            CheckPoints = Shipment.DeliveryNotes.GroupBy(dn => dn.ShipToCode)
                .Select(g => new CheckedPointModel
                {
                    ShipmentNo = g.First().ShipmentNo,
                    LocationType = "ShipTo",
                    LocationCode = g.Key,
                    LocationName = g.First().ShipToName,
                    LocationAddr = g.First().ShipToAddr,
                    CheckinLatitude = g.First().ShipToLatitude,
                    CheckinLongitude = g.First().ShipToLongitude
                }).ToList();
        }
    }
}
