/*
 * Carries one booking record: booking number, truck and driver licence, document and reference
 * numbers, weights before and after, remark, position and images.
 */
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class EBookingModel
    {
        public int BookingNo { get; set; }
        public string TruckLicense { get; set; }
        public string DriverLecense { get; set; }
        public string DocumentNo { get; set; }
        public string ReferenceNo { get; set; }
        public double WeightBefor { get; set; }
        public double WeightAfter { get; set; }
        public string RemarkText { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<ImageDataModel> ImageList { get; set; }
        /// <summary>
        /// ImageList starts empty, so pictures can be added without a null check.
        /// </summary>
        public EBookingModel()
        {
            ImageList = new List<ImageDataModel>();
        }
    }
}
