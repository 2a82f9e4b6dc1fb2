using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using NORTALIX.Crosses;
using SkiaSharp;
using ZXing;
using ZXing.Common;

[assembly: Xamarin.Forms.Dependency(typeof(NORTALIX.Droid.Natives.QRCodeReader))]
namespace NORTALIX.Droid.Natives
{
    /// <summary>
    /// Reads codes with the phone's camera (the ZXing scanner) and draws barcodes and QR codes
    /// as PNG pictures.
    /// </summary>
    public class QRCodeReader : IQRCodeReader
    {
        /// <summary>
        /// The text of the code scanned, or null when the user leaves the scanner.
        /// </summary>
        public async Task<string> ScanAsync()
        {
            var scanner = new ZXing.Mobile.MobileBarcodeScanner();
            var result = await scanner.Scan();
            return result?.Text;
        }

        public Stream CreateBarCodeStream(string text, int width = 300, int height = 130)
        {
            return Draw(BarcodeFormat.CODE_128, text, width, height);
        }

        public Stream CreateQRCodeStream(string text, int width = 550, int height = 550)
        {
            return Draw(BarcodeFormat.QR_CODE, text, width, height);
        }

        static Stream Draw(BarcodeFormat format, string text, int width, int height)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = format,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 1 }
            };
            var pixels = writer.Write(text);
            var png = new MemoryStream();
            using (var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                bitmap.Encode(png, SKEncodedImageFormat.Png, 100);
            }
            png.Position = 0;
            return png;
        }
    }
}
