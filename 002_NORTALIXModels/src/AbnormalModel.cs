/*
 * Carries one abnormal-case report for a shipment: truck and driver licence, reason code, free
 * remark, GPS position and the attached images.
 */
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class AbnormalModel
    {
        public int CaseNo { get; set; }
        public string ShipmentNo { get; set; }
        public string TruckLicense { get; set; }
        public string DriverLecense { get; set; }
        public string ReasonCode { get; set; }
        public string RemarkText { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<ImageDataModel> ImageList { get; set; }
        /// <summary>
        /// ImageList starts empty rather than null, so callers can add images without a null check.
        /// </summary>
        public AbnormalModel()
        {
            ImageList = new List<ImageDataModel>();
        }
    }
}
