/*
 * Records a shipment's check-in and check-out at one location: user, time and coordinates for
 * each, plus distance, direction, colour code and confirmation flags for quantity, picture,
 * signature and document.
 */
using System;

namespace NORTALIX.Models
{
    public class CheckedPointModel
    {

        public string ShipmentNo { get; set; }

        public string DeliveryNo { get; set; }

        public string DeliveryStatus { get; set; }

        public string LocationType { get; set; }

        public string LocationCode { get; set; }

        public string LocationName { get; set; }

        public string LocationAddr { get; set; }

        public string DriverLicense { get; set; }

        public string TruckLicense { get; set; }

        /// <summary>
        /// CheckinDate and CheckoutDate are non-nullable, so a step not yet done reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CheckinDate { get; set; }

        public string CheckinUser { get; set; }

        /// <summary>
        /// Coordinates are doubles that default to 0 until set.
        /// </summary>
        public double CheckinLatitude { get; set; }

        public double CheckinLongitude { get; set; }

        public DateTime CheckoutDate { get; set; }

        public string CheckoutUser { get; set; }

        public double CheckoutLatitude { get; set; }

        public double CheckoutLongitude { get; set; }

        public string Direction { get; set; }

        public double Distance { get; set; }

        /// <summary>
        /// Four separate flags mark check-in and check-out at origin and at destination; nothing
        /// here derives them from the dates.
        /// </summary>
        public bool IsCheckInOrg { get; set; }

        public bool IsCheckOutOrg { get; set; }

        public bool IsCheckInDes { get; set; }

        public bool IsCheckOutDes { get; set; }

        public bool IsConfirmQty { get; set; }

        public bool IsConfirmPic { get; set; }

        public bool IsConfirmSig { get; set; }

        public bool IsConfirmDoc { get; set; }

        public string ColorCode { get; set; }

        
    }
}
