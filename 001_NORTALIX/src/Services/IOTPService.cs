using System.Threading.Tasks;
using NORTALIX.Models;

namespace NORTALIX.Services
{
    /// <summary>
    /// One-time codes that confirm a delivery: the server texts one to the receiver, the driver
    /// types it in.
    /// </summary>
    public interface IOTPService
    {
        Task<ResponseModel> SendOTP(string ShipmentNo);

        Task<ResponseModel> VerifyOTP(string OTPCode);
    }
}
