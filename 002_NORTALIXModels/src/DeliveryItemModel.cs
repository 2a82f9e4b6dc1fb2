/*
 * Describes one line of a delivery note; DeliveryNoteModel uses it for delivered, damaged and
 * returned items alike, with product, quantities and units, per-unit figures, SAP values and
 * damage or return details.
 */
namespace NORTALIX.Models
{
    public class DeliveryItemModel
    {
        public string DeliveryNo { get; set; }
        public string SAPDeliveryNo { get; set; }

        public string DeliveryItem { get; set; }

        public string ItemCode { get; set; }

        public string ItemText { get; set; }

        public string CommudityCode { get; set; }

        public string CommudityDesc { get; set; }

        /// <summary>
        /// Quantities, weights and volumes are decimal, and each has its own unit string, so a
        /// figure is read together with its matching unit field.
        /// </summary>
        public decimal ItemQuantity { get; set; }

        public decimal ItemWeight { get; set; }

        public decimal ItemVolume { get; set; }

        public decimal UnitQuantity { get; set; }

        public decimal UnitWeight { get; set; }

        public decimal UnitVolume { get; set; }

        public string QuantityUnit { get; set; }

        public string WeightUnit { get; set; }

        public string VolumeUnit { get; set; }

        public string QuantityText { get; set; }

        public string PlantCode { get; set; }

        /// <summary>
        /// Damage and return quantities carry their own units, which are stored apart from
        /// QuantityUnit.
        /// </summary>
        public decimal DamageQty { get; set; }

        public string DamageUnit { get; set; }

        public decimal ReturnQty { get; set; }

        public string ReturnUnit { get; set; }

        /// <summary>
        /// The unit chosen on the return page: one of its ReturnUnitList pairs (unit code, text).
        /// </summary>
        public object SelectedReturnUnit { get; set; }

        public string ItemRemark { get; set; }

        public string ProblemTypes { get; set; }

        /// <summary>
        /// SAPGrossWeight and SAPItemQuantity hold the SAP figures separately from ItemWeight and
        /// ItemQuantity; nothing here compares or copies them.
        /// </summary>
        public decimal SAPGrossWeight { get; set; }

        public decimal SAPItemQuantity { get; set; }

        /// <summary>
        /// IsReturnItem, IsDamageItem and IsWarning are plain flags that default to false.
        /// </summary>
        public bool IsReturnItem { get; set; }

        public bool IsDamageItem { get; set; }

        public bool IsWarning { get; set; }

        public string DamageColor { get; set; }
    }
}
