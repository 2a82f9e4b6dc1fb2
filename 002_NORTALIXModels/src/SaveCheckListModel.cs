/*
 * Bundles a completed checklist for saving: system code, check id, driver, truck and shipment,
 * check time and user, with the item results and pictures.
 */
using System;
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class SaveCheckListModel
    {
        public string SystemCode { get; set; }
        public Guid CheckedId { get; set; }
        public string DriverName { get; set; }
        public string DriverLicense { get; set; }
        public string TruckType { get; set; }
        public string ShipmentNo { get; set; }
        public string LicensePlate { get; set; }
        public DateTime CheckedDate { get; set; }
        public string CheckedUser { get; set; }
        public List<CheckListModel> CheckedResults { get; set; }
        public List<ImageDataModel> CheckedPictures { get; set; }

        /// <summary>
        /// Both lists start empty, so results and pictures can be appended directly.
        /// </summary>
        public SaveCheckListModel()
        {
            CheckedResults = new List<CheckListModel>();
            CheckedPictures = new List<ImageDataModel>();
        }
    }
}
