/*
 * Holds one driver master record: name parts, contact, fleet and carrier, truck and province plate
 * data, status flags, job count, emergency contact, and scanned licence and citizen card images as
 * bytes. CitizenId carries the Key attribute from DataAnnotations.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NORTALIX.Models
{
    public class MstDriverModel
    {
        [Key]
        public string CitizenId { get; set; }

        public string Division { get; set; }
        
        public string NameTitle { get; set; }

        public string CitizenKey { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// FullName is stored alongside FirstName and LastName rather than computed from them.
        /// </summary>
        public string FullName { get; set; }

        public string Telephone { get; set; }

        public string DriverType { get; set; }

        /// <summary>
        /// BirthDate and ExpireDate are strings, so their format is whatever the sender used;
        /// SDCDate is a real DateTime with a separate SDCDateString not derived from it here.
        /// </summary>
        public string BirthDate { get; set; }

        public string FleetCode { get; set; }

        public string FleetName { get; set; }

        public string AcceptStatus { get; set; }

        public string EMail { get; set; }

        public string ExpireDate { get; set; }

        public string CarrierCode { get; set; }

        public string CarrierName { get; set; }

        public string TruckLicense { get; set; }

        public string TruckType { get; set; }

        public string ProvinceId { get; set; }

        public string ProvinceName { get; set; }

        public string ShortProvince { get; set; }

        public string FullPlate { get; set; }

        public int JobComplete { get; set; }

        public DateTime SDCDate { get; set; }

        public string SDCDateString { get; set; }

        /// <summary>
        /// BlockFlag and DeleteFlag default to false.
        /// </summary>
        public bool BlockFlag { get; set; }

        public bool DeleteFlag { get; set; }

        public byte[] DriverLicenseCard { get; set; }

        public byte[] DriverCitizenCard { get; set; }

        public string DriverCitizenNo { get; set; }

        public string BloodGroup { get; set; }

        public string EmergencyPhone { get; set; }

        public string EmergencyName { get; set; }

        public string EmergencyRelation { get; set; }

    }
}
