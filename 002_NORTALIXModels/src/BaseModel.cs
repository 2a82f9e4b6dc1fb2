/*
 * Holds common audit and item fields that other models inherit, as ImageStoreModel does; the
 * nullable dates and flags may stay unset.
 */
using System;

namespace NORTALIX.Models
{
    public class BaseModel
    {      
        public DateTime? CreatedDate { get; set; }
        public string CreatedUser { get; set; }
        public DateTime? ChangedDate { get; set; }
        public string ChangedUser { get; set; }
        public bool? IsActive { get; set; }
        public bool? IsCreate { get; set; }
        public string ItemCode { get; set; }
        public string ItemText { get; set; }
    }
}
