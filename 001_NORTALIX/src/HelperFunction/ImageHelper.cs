using System.IO;

namespace NORTALIX.HelperFunction
{
    public static class ImageHelper
    {
        /// <summary>
        /// All the bytes of the stream, from where it stands to its end.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (var bytes = new MemoryStream())
            {
                input.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
