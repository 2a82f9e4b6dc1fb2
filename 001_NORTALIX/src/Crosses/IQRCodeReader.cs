/*
 * Declares asynchronous code scanning and turning text into barcode or QR image streams with
 * default sizes.
 */
using System.Threading.Tasks;
using System.IO;

namespace NORTALIX.Crosses
{
    public interface IQRCodeReader
    {
        Task<string> ScanAsync();

        Stream CreateBarCodeStream( string text, int width = 300, int height = 130 );

        Stream CreateQRCodeStream( string text, int width = 550, int height = 550 );
    }
}
