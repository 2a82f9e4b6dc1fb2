// Stands in for ZXing.Mobile.MobileBarcodeScanner of the ZXing.Net.Mobile package's Android
// library: the camera scanner. The code the camera sees comes from DeviceInputs.Codes.
using System.Text;
using System.Threading.Tasks;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static void Initialize(Android.App.Application application)
        {
        }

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
