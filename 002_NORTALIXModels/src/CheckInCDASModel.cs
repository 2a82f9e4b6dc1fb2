/*
 * Bundles a CDAS check-in request: auth key, plant, truck, phone, licence plate, UDID,
 * registration date as a string, truck data and the item lines in DPDATA.
 */
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class CheckInCDASModel
    {
        public string Authenkey { get; set; }
        public string PlantNo { get; set; }
        public string TruckNo { get; set; }
        public string PhoneNo { get; set; }
        public string licensePlate { get; set; }
        public string UDID { get; set; }
        public string Registerdate { get; set; }        
        public string NEWTRUCK { get; set; }
        public string LastWantQTY { get; set; }
        public string TruckType { get; set; }
        public List<CDASItemModel> DPDATA { get; set; }

        /// <summary>
        /// DPDATA starts as an empty list, so items can be appended directly.
        /// </summary>
        public CheckInCDASModel()
        {
            DPDATA = new List<CDASItemModel>();
        }
    }
}
