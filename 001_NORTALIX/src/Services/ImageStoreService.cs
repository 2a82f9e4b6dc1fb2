/*
 * Uploads a shipment's images to ImageStore/SaveImage, one POST per image. CheckOutOrigin tags
 * each image "ORG" and ConfirmDestination tags it "DES". Both methods null every item's Stream,
 * set ClearExisting on the first image only, and stamp each image with the store's LocationCode
 * and ShipmentNo before serializing it. The returned ResponseModel is the one read from the last
 * successful response. An exception stops the loop and puts its message into the result.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using NORTALIX.Models;

using Newtonsoft.Json;

namespace NORTALIX.Services
{
    public class ImageStoreService : BaseService, IImageStoreService
    {
        public async Task<ResponseModel> CheckOutOrigin(ImageStoreModel ImageStore)
        {
            ResponseModel result = new ResponseModel();
            // Nulling Stream means no stream object is serialized into the JSON body. This changes
            // the caller's list items, and a null ImageList throws here, outside the try, so the
            // exception reaches the caller.
            ImageStore.ImageList.ForEach(im => im.Stream = null);
            try
            {
                // With an empty ImageList this index throws; the catch turns that into a result
                // whose Message is the exception text.
                ImageStore.ImageList[0].ClearExisting = true;

                foreach (var ImageData in ImageStore.ImageList)
                {
                    ImageData.LocationType = "ORG";
                    ImageData.LocationCode = ImageStore.LocationCode;
                    ImageData.ShipmentNo = ImageStore.ShipmentNo;
                    var content = new StringContent(JsonConvert.SerializeObject(ImageData), Encoding.UTF8, "application/json");
                    var response = await client.PostAsync("ImageStore/SaveImage", content);
                    if (response.IsSuccessStatusCode)
                    {
                        // A later non-success response leaves the earlier result in place, so the
                        // return reflects the last successful upload, not every upload.
                        result = JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception e)
            {
                result.Message = e.Message;
            }
            return result;
        }
        public async Task<ResponseModel> ConfirmDestination(ImageStoreModel ImageStore)
        {
            ResponseModel result = new ResponseModel();
            // Same preparation as CheckOutOrigin: streams are dropped before serializing, and a
            // null ImageList throws before the try.
            ImageStore.ImageList.ForEach(im => im.Stream = null);
            try
            {
                ImageStore.ImageList[0].ClearExisting = true;

                foreach (var ImageData in ImageStore.ImageList)
                {
                    // "DES" is the only difference from CheckOutOrigin's loop, which sends "ORG".
                    ImageData.LocationType = "DES";
                    ImageData.LocationCode = ImageStore.LocationCode;
                    ImageData.ShipmentNo = ImageStore.ShipmentNo;
                    var content = new StringContent(JsonConvert.SerializeObject(ImageData), Encoding.UTF8, "application/json");
                    var response = await client.PostAsync("ImageStore/SaveImage", content);
                    if (response.IsSuccessStatusCode)
                    {
                        result = JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception e)
            {
                result.Message = e.Message;
            }
            return result;
        }
    }
}
