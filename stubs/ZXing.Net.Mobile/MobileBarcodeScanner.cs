// Stands in for ZXing.Mobile.MobileBarcodeScanner of the ZXing.Net.Mobile package: the camera
// scanner. The code the camera sees comes from DeviceInputs.Codes.
// The Android-only static Initialize(Android.App.Application) is not here: this netstandard
// library cannot name Android types.
using System.Text;
using System.Threading.Tasks;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        /// <summary>
        /// The next code in DeviceInputs.Codes as a QR_CODE result; none queued: the user
        /// cancelled, null.
        /// </summary>
        public Task<Result> Scan()
        {
            string code;
            if (!DeviceInputs.Codes.TryDequeue(out code))
            {
                return Task.FromResult<Result>(null);
            }
            return Task.FromResult(new Result(code, Encoding.UTF8.GetBytes(code), new ResultPoint[0], BarcodeFormat.QR_CODE));
        }
    }
}
