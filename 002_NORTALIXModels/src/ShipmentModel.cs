/*
 * Carries one shipment record and the delivery notes attached to it, as a property bag with no
 * behaviour beyond construction. Most fields are strings, so codes, names and the planned load
 * date and time stay as text and are not parsed here. Money uses decimal, coordinates use double,
 * and audit and travel timestamps use DateTime.
 */
using System;
using System.Collections.Generic;


namespace NORTALIX.Models
{
    public class ShipmentModel
    { 
        public string BusinessId { get; set; }
        public string SAPShipment { get; set; }
        public string ShipmentNo { get; set; }
        public string OriginCode { get; set; }
        public string OriginName { get; set; }
        public string ShiptoCode { get; set; }
        public string ShiptoName { get; set; }
        public string RouteId { get; set; }
        public string RouteName { get; set; }
        public string TruckTypeCode { get; set; }
        public string TruckTypeName { get; set; }
        public string CarrierCode { get; set; }
        public string CarrierName { get; set; }
        public string TruckLicense { get; set; }
        public string DriverCode { get; set; }
        public string DriverName { get; set; }
        public string MethodId { get; set; }
        public string MethodName { get; set; }

        public string CancelReasonId { get; set; }
        public string CancelReasonName { get; set; }
        public string PlanLoadDate { get; set; }
        public string PlanLoadTime { get; set; }
        public string ShipmentRemark { get; set; }
        public string ShipmentStatus { get; set; }
        public string DriverToken { get; set; }
        /// <summary>
        /// Numeric fields such as TotalCopy and the decimal costs below default to zero when never
        /// set.
        /// </summary>
        public int TotalCopy { get; set; }
        public decimal CostAP { get; set; }
        public decimal TariffCostAP { get; set; }
        public string Variant { get; set; }
        public string CreatedUser { get; set; }
        /// <summary>
        /// Non-nullable DateTime fields default to DateTime.MinValue when unset, so a missing date
        /// cannot be told apart from that value.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public string ChangedUser { get; set; }
        public DateTime ChangedDate { get; set; }
        public bool SafetyPass { get; set; }        
        /// <summary>
        /// Coordinates are doubles that default to 0, so an unset position reads as latitude 0,
        /// longitude 0.
        /// </summary>
        public double Latitude { get; set; }        
        public double Longitude { get; set; }
        public string CurrentLocation { get; set; }
        public DateTime DepartureDate { get; set; }
        public DateTime ArrivalDate { get; set; }
        public string ShipmentTypeId { get; set; }
        public string ShipconId { get; set; }
        public string ShipconName { get; set; }

        public string ConditionType { get; set; }
        public string ConditionTypeName { get; set; }
        public string PlantCode { get; set; }
        public string SealNo { get; set; }
        public string ContainerId { get; set; }
        public string CarrierChandra { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// These dates are nullable and stay null until set, so an absent value differs from any
        /// real date.
        /// </summary>
        public DateTime? ConfirmDate { get; set; }
        public DateTime? AcceptDate { get; set; }
        public DateTime? TenderDate { get; set; }
        public DateTime? CancelDate { get; set; }
        public string InvoiceNo { get; set; }
        public string GrossWeightUnit { get; set; }

        public List<DeliveryNoteModel> DeliveryNotes { get; set; }

        public ShipmentModel()
        {
            // Starting with an empty list lets callers add delivery notes right away without a
            // null check, though the setter can still replace it.
            DeliveryNotes = new List<DeliveryNoteModel>();
        }
    }
}
