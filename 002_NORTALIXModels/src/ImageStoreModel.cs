/*
 * Groups images for one shipment and location with a UserLoginModel, inheriting audit fields from
 * BaseModel; the constructor creates an empty ImageList and a new UserLoginModel.
 */
using System.Collections.Generic;

namespace NORTALIX.Models
{
    public class ImageStoreModel : BaseModel
    {
        public string LocationCode { get; set; }


        public string ShipmentNo { get; set; }

        public UserLoginModel UserInfo { get; set; }
        public List<ImageDataModel> ImageList { get; set; }
        public ImageStoreModel()
        {
            ImageList = new List<ImageDataModel>();
            UserInfo = new UserLoginModel();
        }
    }
}
