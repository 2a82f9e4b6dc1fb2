/*
 * Carries a user's login, account and registration details in one object, mixing credentials, role
 * and token fields, driver check-in settings and scanned documents. Dates are kept as strings, and
 * picture, signature and card scans are byte arrays that stay null until filled. Construction
 * always leaves the carrier and driver sub-objects non-null.
 */
using System.ComponentModel.DataAnnotations;

namespace NORTALIX.Models
{
    public class UserLoginModel
    {
        /// <summary>
        /// The Key attribute marks UserName as the entity key for data-annotation consumers such as
        /// Entity Framework, so it identifies each record.
        /// </summary>
        [Key]
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
        public string CitizenId { get; set; }
        public string EMail { get; set; }
        public string MobileNo { get; set; }
        public string Telephone { get; set; }
        public string CarrierKey { get; set; }
        public string DriverKey { get; set; }
        public string ExpireDate { get; set; }
        public string UserType { get; set; }
        public string LastLogin { get; set; }
        public string ForgetDate { get; set; }
        public string ResetCode { get; set; }
        /// <summary>
        /// FalseCount and the other int and bool fields start at 0 or false, so an unset value
        /// cannot be told apart from a real zero or false.
        /// </summary>
        public int FalseCount { get; set; }
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public bool IsAuthorize { get; set; }
        public string BearerToken { get; set; }
        public string Language { get; set; }
        public string UserId { get; set; }
        public string DeviceID { get; set; }
        public string TableDelete { get; set; }
        public double CheckInDistance { get; set; }
        public double CheckInSwitching { get; set; }
        public bool IsDriverReject { get; set; }
        public bool IsVideoTrailer { get; set; }
        public int SetLocationChange { get; set; }
        public bool IsSafetyCheckDaily { get; set; }
        public int TotalComplet { get; set; }
        public int TotalQueue { get; set; }
        //Register
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserCode { get; set; }
        public string BirthDate { get; set; }
        public string Position { get; set; }
        public string OrganizeName { get; set; }
        public byte[] Picture { get; set; }
        public byte[] Signature { get; set; }
        public byte[] DrivingLicenseCard { get; set; }
        public byte[] CitizenIDCard { get; set; }
        public string DrivingLicenseNo { get; set; }
        public string BloodGroup { get; set; }
        public string EmergencyPhone { get; set; }
        public string EmergencyName { get; set; }
        public string EmergencyRelation { get; set; }
        public string DriverType { get; set; }
        public string CitizenIssueDate { get; set; }
        public string CitizenExpireDate { get; set; }
        public string DrivingIssueDate { get; set; }
        public string DrivingExpireDate { get; set; }
        /// <summary>
        /// The null initializers run before the constructor body, which then replaces both with new
        /// instances, so after construction neither is null unless a caller later assigns null.
        /// </summary>
        public MstCarrierModel CarrierInfo { get; set; } = null;
        public MstDriverModel DriverInfo { get; set; } = null;

        public UserLoginModel()
        {
            CarrierInfo = new MstCarrierModel();
            DriverInfo = new MstDriverModel();
        }
    }
}
