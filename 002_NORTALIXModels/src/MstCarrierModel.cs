/*
 * Holds one carrier master record with name, key, address, region, email, country and postal code;
 * CarrierCode is marked with the Key attribute as its identifier.
 */
using System.ComponentModel.DataAnnotations;


namespace NORTALIX.Models
{
    public class MstCarrierModel
    {
        [Key]
        public string CarrierCode { get; set; }

        public string CarrierName { get; set; }

        public string CarrierKey { get; set; }

        public string AddressNo { get; set; }

        public string AddressCity { get; set; }

        public string RegionCode { get; set; }

        public string EMailAddress { get; set; }

        public string CountryCode { get; set; }

        public string PostalCode { get; set; }
       

    }
}
