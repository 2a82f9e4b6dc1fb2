/*
 * Builds the list of locations a driver can pick from in a popup, either for one shipment and a
 * location-type code or for the ship-to points of several shipments. Each constructor groups the
 * delivery notes by a location key and turns each group into one CheckedPointModel. A final pass
 * over the list sets each point's colour from its type and then swaps that type key for its
 * looked-up text. PageHeight is computed from the size of this list.
 */
using NORTALIX.Models;
using NORTALIX.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace NORTALIX.ViewModels
{
    public class SelectPointPopupViewModel : BaseViewModel
    {
        #region Attributes and Properties

        private string _shipmentNo;
        private DriverShipmentModel _shipment;
        private string _locationType;
        private IEnumerable<CheckedPointModel> _checkPoints;

        public string DialogTitle { get; set; }

        /// <summary>
        /// The popup is at least 200 high; past two points it grows by 90 per point plus 20. For
        /// example, 3 points give 3 * 90 + 20 = 290, and 1 point gives 200.
        /// </summary>
        public int PageHeight 
        { 
            get
            {
                if (_checkPoints.Count() <= 2)
                    return 200;

                return (_checkPoints.Count() * 90) + 20;
            }
        }

        public string ShipmentNo
        {
            get => _shipmentNo;
            set
            {
                SetProperty(ref _shipmentNo, value);
                OnPropertyChanged(nameof(ShipmentNo));
            }
        }

        public DriverShipmentModel Shipment
        {
            get => _shipment;
            set
            {
                SetProperty(ref _shipment, value);
                OnPropertyChanged(nameof(Shipment));
            }
        }

        public string LocationType
        {
            get => _locationType;
            set
            {
                SetProperty(ref _locationType, value);
                OnPropertyChanged(nameof(LocationType));
            }
        }

        public IEnumerable<CheckedPointModel> CheckPoints
        {
            get => _checkPoints;
            set
            {
                SetProperty(ref _checkPoints, value);
                OnPropertyChanged(nameof(CheckPoints));
            }
        }

        #endregion // Attributes and Properties

        /// <summary>
        /// The location-type code picks which key the notes are grouped on and which name and
        /// address fields fill each point. An unmatched code falls through to the final else
        /// branch.
        /// </summary>
        public SelectPointPopupViewModel(DriverShipmentModel shipment, string locationType)
        {
            _shipment = shipment;
            _locationType = locationType;

            _shipmentNo = _shipment.ShipmentNo;
            if(_locationType == "ORG")
            {
                // Each distinct ShippingCode becomes one point, with the name, address and
                // shipment number taken from the first note in its group. For example, notes with
                // codes A, A, B give two points, A and B.
                _checkPoints = Shipment.DeliveryNotes.GroupBy(p => p.ShippingCode)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationType = "ShippingPoint",
                    LocationName = g.Select(l => l.ShippingName).FirstOrDefault(),
                    LocationAddr = g.Select(l => l.ShippingAddr).FirstOrDefault(),
                    ShipmentNo = g.Select(s => s.ShipmentNo).FirstOrDefault()
                }).ToList();
            }
            else if (_locationType == "DES")
            {
                _checkPoints = Shipment.DeliveryNotes.GroupBy(p => p.ShipToCode)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationType = "ShipTo",
                    LocationName = g.Select(dn => dn.ShipToName).FirstOrDefault(),
                    LocationAddr = g.Select(dn => dn.ShipToAddr).FirstOrDefault(),
                    ShipmentNo = g.Select(dn => dn.ShipmentNo).FirstOrDefault()
                }).ToList();
            }
            else if (_locationType == "SWT")
            {
                _checkPoints = Shipment.DeliveryNotes.GroupBy(p => p.ShipToCode)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationType = "ShipTo",
                    LocationName = g.Select(l => l.ShipToName).FirstOrDefault(),
                    LocationAddr = g.Select(l => l.ShipToAddr).FirstOrDefault(),
                    ShipmentNo = g.Select(s => s.ShipmentNo).FirstOrDefault()
                }).ToList();
            }
            else if (_locationType == "CIN")
            {
                // The channel-based codes (CIN, SMQ, SMD) group by ChannelId and show the
                // ChannelName, with "-" in place of an address.
                _checkPoints = Shipment.DeliveryNotes.GroupBy(p => p.ChannelId)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationType = "ShippingPoint",
                    LocationName = g.Select(l => l.ChannelName).FirstOrDefault(),
                    LocationAddr = "-",
                    ShipmentNo = g.Select(s => s.ShipmentNo).FirstOrDefault()
                }).ToList();
            }
            else if (_locationType == "SMQ")
            {
                _checkPoints = Shipment.DeliveryNotes.GroupBy(p => p.ChannelId)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationType = "ShippingPoint",
                    LocationName = g.Select(l => l.ChannelName).FirstOrDefault(),
                    LocationAddr = "-",
                    ShipmentNo = g.Select(s => s.ShipmentNo).FirstOrDefault()
                }).ToList();
            }
            else if (_locationType == "SMD")
            {
                _checkPoints = Shipment.DeliveryNotes.GroupBy(p => p.ChannelId)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationType = "ShippingPoint",
                    LocationName = g.Select(l => l.ChannelName).FirstOrDefault(),
                    LocationAddr = "-",
                    ShipmentNo = g.Select(s => s.ShipmentNo).FirstOrDefault()
                }).ToList();
            }
            else if (_locationType == "CDA")
            {
                _checkPoints = Shipment.DeliveryNotes.GroupBy(p => p.ShippingCode)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationType = "ShippingPoint",
                    LocationName = g.Select(l => l.ShippingName).FirstOrDefault(),
                    LocationAddr = g.Select(l => l.ShippingAddr).FirstOrDefault(),
                    ShipmentNo = g.Select(s => s.ShipmentNo).FirstOrDefault()
                }).ToList();
            }
            else
            {
                // Lists the shipping points first and then the ship-to points. A code that appears
                // as both a shipping code and a ship-to code yields two separate entries.
                _checkPoints = Shipment.DeliveryNotes.GroupBy(p => p.ShippingCode)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationName = g.Select(dn => dn.ShippingName).FirstOrDefault(),
                    LocationAddr = g.Select(dn => dn.ShippingAddr).FirstOrDefault(),
                    ShipmentNo = g.Select(dn => dn.ShipmentNo).FirstOrDefault()
                }).Concat(Shipment.DeliveryNotes.GroupBy(p => p.ShipToCode)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationName = g.Select(dn => dn.ShipToName).FirstOrDefault(),
                    LocationAddr = g.Select(dn => dn.ShipToAddr).FirstOrDefault(),
                    ShipmentNo = g.Select(dn => dn.ShipmentNo).FirstOrDefault()
                })).ToList();
            }

            //Change Resource Key to match location_type in list
            foreach (CheckedPointModel m in _checkPoints)
            {
                // The colour has to be set before the next line runs, because afterwards
                // LocationType holds the looked-up text rather than the "ShippingPoint" key.
                m.ColorCode= m.LocationType == "ShippingPoint" ? "blue" : "green";
                m.LocationType = Resources[m.LocationType];
            }
        }

        /// <summary>
        /// Flattens the delivery notes of every shipment before grouping them, so a ship-to code
        /// shared by several shipments gives a single point. That point's shipment number and
        /// check-in coordinates come from the first matching note. This constructor leaves the
        /// shipment, shipment number and location type unset.
        /// </summary>
        public SelectPointPopupViewModel(List<DriverShipmentModel> shipments)
        {
            _checkPoints = shipments.SelectMany(s => s.DeliveryNotes).GroupBy(p => p.ShipToCode)
                .Select(g => new CheckedPointModel
                {
                    LocationCode = g.Key,
                    LocationType = "ShipTo",
                    LocationName = g.Select(dn => dn.ShipToName).FirstOrDefault(),
                    LocationAddr = g.Select(dn => dn.ShipToAddr).FirstOrDefault(),
                    ShipmentNo = g.Select(dn => dn.ShipmentNo).FirstOrDefault(),
                    CheckinLatitude = g.Select(dn => dn.ShipToLatitude).FirstOrDefault(),
                    CheckinLongitude = g.Select(dn => dn.ShipToLongitude).FirstOrDefault()
                }).ToList();

            //Change Resource Key to match location_type in list
            foreach (CheckedPointModel m in _checkPoints)
            {
                m.ColorCode = m.LocationType == "ShippingPoint" ? "blue" : "green";
                m.LocationType = Resources[m.LocationType];
            }
        }
    }
}
