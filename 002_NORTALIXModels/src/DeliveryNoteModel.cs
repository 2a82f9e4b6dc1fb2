/*
 * Holds one delivery note of a shipment: SAP and sales numbers, sold-to, shipping and ship-to
 * parties with addresses and coordinates, SAP pick and goods-issue data, origin and destination
 * stops, truck and driver, ratings and remarks, counts and heights, SmartQ and CDAS fields, photo
 * flags, and lists of items, damages, returns and images. DriverShipmentModel keeps a list of
 * these, and each note nests its check points, sale organization and ShipToAlt model.
 */
using System;
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class DeliveryNoteModel
    {

        public string ShipmentNo { get; set; }

        public string DeliveryNo { get; set; }

        public string SAPDeliveryNo { get; set; }

        public string SalesOrder { get; set; }

        public string SoldToCode { get; set; }

        public string SoldToName { get; set; }

        public string SoldToAddr { get; set; }

        public string SoldToTel { get; set; }

        public string SoldToPostalCode { get; set; }

        public string SapShipToCode { get; set; }

        public string SapShipToName { get; set; }

        public string SoldToRegion { get; set; }

        public string IncoTerm { get; set; }

        public string ShippingCode { get; set; }

        public string ShippingName { get; set; }

        public string ShippingAddr { get; set; }

        public string ShippingTel { get; set; }

        public string ShipToCode { get; set; }

        public string ShipToName { get; set; }

        public string ShipToAddr { get; set; }

        public string ShipToTel { get; set; }

        /// <summary>
        /// Shipping and ship-to coordinates are kept apart from the general Latitude and Longitude
        /// further down; RadiusArea is a plain double with no unit stated here.
        /// </summary>
        public double ShippingLatitude { get; set; }

        public double ShippingLongitude { get; set; }

        public double ShipToLatitude { get; set; }

        public double ShipToLongitude { get; set; }

        public double RadiusArea { get; set; }

        public string CommudityCode { get; set; }

        public string CommudityDesc { get; set; }

        public string CommudityExtl { get; set; }

        public string ReferenceDoc { get; set; }

        public string ProductGroup { get; set; }

        public string RegionCode { get; set; }

        public string RegionName { get; set; }

        public string PostalKey { get; set; }

        public string PostalCode { get; set; }

        public string PurchaseOrder { get; set; }

        public string DeliveryLeg { get; set; }

        public string SalesOrg { get; set; }

        public string PaymentTerm { get; set; }

        public string ReceiverTel { get; set; }

        public string DeliveryStatus { get; set; }

        public string StatusRemark { get; set; }

        public DateTime LastStatusDate { get; set; }

        public string DeliveryRemark { get; set; }

        public bool IsSwitching { get; set; }

        /// <summary>
        /// SAPGIDate is the only nullable date here; every other DateTime member, such as
        /// SAPPickDate, ExitDate or ETADate, reads as DateTime.MinValue until set.
        /// </summary>
        public DateTime? SAPGIDate { get; set; }

        public DateTime SAPPickDate { get; set; }

        public string SAPGIStatus { get; set; }

        public string SAPPickStatus { get; set; }

        public decimal SAPGIWeight { get; set; }

        public string SAPSealNo { get; set; }

        public string ShipmentMemo { get; set; }

        public string POService { get; set; }

        public DateTime ExitDate { get; set; }

        public decimal ExitWeight { get; set; }

        public string OriginCode { get; set; }

        public string OriginName { get; set; }

        public string OriginAddr { get; set; }

        public int PickStopSeqNo { get; set; }

        public string DestinationCode { get; set; }

        public string DestinationName { get; set; }

        public string DestinationAddr { get; set; }

        public int DropStopSeqNo { get; set; }

        public string TruckType { get; set; }

        public string TruckLicense { get; set; }

        public string DriverName { get; set; }

        /// <summary>
        /// The three ratings are float and read 0 when no rating was given.
        /// </summary>
        public float ServiceRating { get; set; }

        public float PersonalRating { get; set; }

        public float CustomerRating { get; set; }

        public string ServiceRemark { get; set; }

        public string PersonalRemark { get; set; }

        public DateTime ETADate { get; set; }

        /// <summary>
        /// ETADateView is a separate string and is not derived from ETADate here, so changing one
        /// leaves the other as it was.
        /// </summary>
        public string ETADateView { get; set; }

        public string StatusIcon { get; set; }

        /// <summary>
        /// The heights and the counts below are plain ints that nothing here computes from Items,
        /// Damages or Returns; they keep their set value when a list changes.
        /// </summary>
        public int ItemHeight { get; set; }

        public int DamageHeight { get; set; }

        public int ReturnHeight { get; set; }

        public int ItemCount { get; set; }

        public int DamageCount { get; set; }

        public int ReturnCount { get; set; }

        /// <summary>
        /// Image, signature and document totals are likewise stored values, not counted from
        /// imageStores.
        /// </summary>
        public int TotalImageOrigin { get; set; }

        public int TotalImageDestination { get; set; }

        public int TotalSigOrigin { get; set; }

        public int TotalSigDestination { get; set; }

        public int TotalDoc { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string DamageRemark { get; set; }

        public string ReturnRemark { get; set; }

        public bool IsAllReturnGoods { get; set; }

        public bool IsVisibleDM { get; set; }

        public bool IsVisibleRT { get; set; }

        public bool IsChecked { get; set; }

        /// <summary>
        /// IsSmartQ and IsCDAS are ints rather than bools, so a test compares them to a number.
        /// </summary>
        public int IsSmartQ { get; set; }

        public int IsCDAS { get; set; }

        public ShipToAltModel ShipToAlt { get; set; }

        public CheckedPointModel CheckOrigin { get; set; }

        public CheckedPointModel CheckShipto { get; set; }

        public MstSaleOrgModel SaleOrganize { get; set; }

        public List<DeliveryItemModel> Items { get; set; }

        public List<DeliveryItemModel> Damages { get; set; }

        public List<DeliveryItemModel> Returns { get; set; }

        public DateTime LoadingDate { get; set; }

        public DateTime DepartureDate { get; set; }

        public DateTime UnloadDate { get; set; }

        /// <summary>
        /// ChannelId and TruckTypeId are strings here, while CheckInSmartQModel holds channelId and
        /// truckTypeId as ints, so moving a value between the two needs a parse, which fails on
        /// empty or non-numeric text.
        /// </summary>
        public string ChannelId { get; set; }

        public string TruckTypeId { get; set; }

        public string ChannelName { get; set; }

        public string ReservedNo { get; set; }

        public bool IsTakePhotoDoc { get; set; }

        public bool IsTakePhotoDP { get; set; }

        public string ReceiverName { get; set; }

        public string CheckerName { get; set; }

        /// <summary>
        /// SignatureOrg and SignatureDes are ints beside the TotalSig counters above; no code here
        /// ties the two pairs together.
        /// </summary>
        public int SignatureOrg { get; set; }

        public int SignatureDes { get; set; }

        public List<ImageDataModel> imageStores { get; set; }

        /// <summary>
        /// Whether the note's items are shown on the delivery-note page; the arrow points up while
        /// they are.
        /// </summary>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Computed on every read, so it follows IsExpanded at once: true gives arrow_up.png, false
        /// gives arrow_down.png. The class raises no change notification, so a bound view refreshes
        /// only when told by other means.
        /// </summary>
        public string ArrowIconSource => IsExpanded ? "arrow_up.png" : "arrow_down.png";

        /// <summary>
        /// Creates the nested models and all four lists so they can be used at once; CheckOrigin,
        /// CheckShipto and all strings stay null.
        /// </summary>
        public DeliveryNoteModel()
        {
            ShipToAlt = new ShipToAltModel();
            SaleOrganize = new MstSaleOrgModel();
            Items = new List<DeliveryItemModel>();
            Damages = new List<DeliveryItemModel>();
            Returns = new List<DeliveryItemModel>();

            imageStores = new List<ImageDataModel>();
        }
    }
}
