using System.Collections.Generic;

namespace NORTALIX.Models
{
    /// <summary>
    /// Batch of images for one shipment and location, with the uploading user's details.
    /// </summary>
    public class ImageStoreModel : BaseModel
    {
        public string LocationCode { get; set; }


        public string ShipmentNo { get; set; }

        public UserLoginModel UserInfo { get; set; }
        public List<ImageDataModel> ImageList { get; set; }

        /// <summary>
        /// The receiver's signature at the ship-to, as a PNG.
        /// </summary>
        public byte[] Signature { get; set; }

        /// <summary>
        /// The name of the person who signed for the goods.
        /// </summary>
        public string ReceiverName { get; set; }

        public ImageStoreModel()
        {
            ImageList = new List<ImageDataModel>();
            UserInfo = new UserLoginModel();
        }
    }
}
