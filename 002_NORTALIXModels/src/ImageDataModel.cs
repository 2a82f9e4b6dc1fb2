/*
 * Describes one image or signature picture and where it belongs: shipment, delivery, location type
 * and code, safety item. The picture can be held as ImageBytes, ImageBase64, Content, PictureByte
 * or a Stream; nothing here keeps these forms in step, so each caller fills and reads the one it
 * uses.
 */
using System;
using System.IO;

namespace NORTALIX.Models
{
    public class ImageDataModel
    {
        public bool ClearExisting { get; set; }

        public string LocationCode { get; set; }

        public string ShipmentNo { get; set; }

        public int ImageSeq { get; set; }

        public string ImageType { get; set; }

        public string FileName { get; set; }

        public string ContentType { get; set; }

        /// <summary>
        /// FileSize is a float with no unit stated here.
        /// </summary>
        public float FileSize { get; set; }

        public byte[] ImageBytes { get; set; }

        public string ImageBase64 { get; set; }

        /// <summary>
        /// The bytes of a returned goods' photo.
        /// </summary>
        public byte[] Content { get; set; }

        public Stream Stream { get; set; }

        public bool IsSign { get; set; }

        public int PictureSeq { get; set; }

        public byte[] PictureByte { get; set; }

        public string SafetyId { get; set; }

        public string LocationType { get; set; }

        public string DeliveryNo { get; set; }

        /// <summary>
        /// When the picture was taken.
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; }


    }
}
