/*
 * Holds a sales organization master record with names, address parts, zone, region, search key and
 * term and tax id, all strings; DeliveryNoteModel embeds one as SaleOrganize.
 */
namespace NORTALIX.Models
{    
    public class MstSaleOrgModel
    {
        public string SaleOrgCode { get; set; }

        public string SaleOrgName { get; set; }

        public string ShortName { get; set; }

        public string CoSaleOrg { get; set; }

        public string AddressNo { get; set; }

        public string District { get; set; }

        public string Province { get; set; }

        public string PostalCode { get; set; }

        public string TranspZone { get; set; }

        public string Region { get; set; }

        public string SearchKey { get; set; }

        public string SearchTerm { get; set; }

        public string TAXID { get; set; }


    }
}
