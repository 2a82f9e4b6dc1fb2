/*
 * Describes one item line of a CDAS check-in; every field, quantity included, is a string.
 */
namespace NORTALIX.Models
{
    public class CDASItemModel
    {
        public string DPNO { get; set; }
        public string Itemno { get; set; }
        public string ProductNO { get; set; }
        public string Quantity { get; set; }
        public string Unit { get; set; }
    }
}
