/*
 * Holds one shipment with its carrier, truck and driver, shipping and ship-to parties, milestone
 * dates, totals with units, TMS figures, status and rejection details, last known position, and
 * its delivery notes, checked points and photos. Each DeliveryNoteModel in DeliveryNotes holds its
 * own item, damage and return lines, so a shipment is the root of a three-level tree.
 */
using System;
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class DriverShipmentModel
    {

        public string ShipmentNo { get; set; }

        public string CarrierCode { get; set; }

        public string CarrierName { get; set; }

        public string TruckType { get; set; }

        public string TruckTypeName { get; set; }

        public string TruckLicense { get; set; }

        public string TrailerLicense { get; set; }

        /// <summary>
        /// FullLicense is stored on its own; it is not built from TruckLicense and TrailerLicense
        /// here.
        /// </summary>
        public string FullLicense { get; set; }

        public string DriverLicense { get; set; }

        public string DriverName { get; set; }

        public string ShippingCode { get; set; }

        public string ShippingName { get; set; }

        public string ShippingAddr { get; set; }

        public string ShipToCode { get; set; }

        public string ShipToName { get; set; }

        public string ShipToAddr { get; set; }

        public string ShippingArea { get; set; }

        public string ProductGroup { get; set; }

        public string ShipmentLeg { get; set; }

        /// <summary>
        /// All milestone dates are non-nullable, so one not yet reached reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime ShipmentDate { get; set; }

        public DateTime TenderedDate { get; set; }

        public DateTime AssignedDate { get; set; }

        public DateTime AcceptedDate { get; set; }

        public DateTime LoadedDate { get; set; }

        public DateTime UnLoadedDate { get; set; }

        public DateTime CompleteDate { get; set; }

        /// <summary>
        /// Totals and TMS figures are decimal, pair with the unit strings below, and are not summed
        /// from the delivery notes here.
        /// </summary>
        public decimal TotalQuantity { get; set; }

        public decimal TotalWeight { get; set; }

        public decimal TotalVolume { get; set; }

        public string QuantityUnit { get; set; }

        public string VolumeUnit { get; set; }

        public string WeightUnit { get; set; }

        public decimal EstDistance { get; set; }

        public decimal ShipmentAmount { get; set; }

        public string ShipmentMemo { get; set; }

        public string TmsDescription { get; set; }

        public string TmsMemo { get; set; }

        public string ShipmentRemark { get; set; }

        public string ShipmentStatus { get; set; }

        public string StatusDescription { get; set; }

        public DateTime LastStatusDate { get; set; }

        public string RejectReason { get; set; }

        public string RejectRemark { get; set; }

        /// <summary>
        /// LastLatitude and LastLongitude default to 0 until a position is set.
        /// </summary>
        public double LastLatitude { get; set; }

        public double LastLongitude { get; set; }

        public string TrackingNo { get; set; }

        public decimal TmsAmount { get; set; }

        public decimal TmsVolume { get; set; }

        public decimal TmsDistance { get; set; }

        public decimal TmsWeight { get; set; }

        public string POService { get; set; }

        public int TotalPrint { get; set; }

        public bool IsAllReturnGoods { get; set; }

        public bool IsSelected { get; set; }

        public List<DeliveryNoteModel> DeliveryNotes { get; set; }

        public List<CheckedPointModel> CheckedPoints { get; set; }

        public CheckedPointModel CheckedOrigin { get; set; }

        public CheckedPointModel CheckedShipto { get; set; }

        public List<ImageDataModel> PhotoTakings { get; set; }

        public List<ImageDataModel> DocumentTakings { get; set; }

        /// <summary>
        /// Creates the delivery-note and photo lists and two empty checked points, so they can be
        /// used at once; CheckedPoints is not created and stays null until assigned.
        /// </summary>
        public DriverShipmentModel()
        {
            DeliveryNotes = new List<DeliveryNoteModel>();
            CheckedOrigin = new CheckedPointModel();
            CheckedShipto = new CheckedPointModel();
            PhotoTakings = new List<ImageDataModel>();
            DocumentTakings = new List<ImageDataModel>();
        }
    }
}
