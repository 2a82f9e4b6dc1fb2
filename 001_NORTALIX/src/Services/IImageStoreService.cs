/*
 * Declares uploading shipment images at origin check-out and at destination confirmation, each
 * returning a ResponseModel.
 */
using System.Threading.Tasks;
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface IImageStoreService
    {
        Task<ResponseModel> CheckOutOrigin(ImageStoreModel ImageStore);
        Task<ResponseModel> ConfirmDestination(ImageStoreModel ImageStore);
    }
}
