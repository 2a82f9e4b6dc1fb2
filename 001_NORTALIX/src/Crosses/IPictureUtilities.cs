/*
 * Declares saving an image that is supplied as a raw byte array.
 */
namespace NORTALIX.Crosses
{
    public interface IPictureUtilities
    {
        void SaveImage( byte[] ImageByte );
    }
}
