// Stands in for Plugin.Media.Abstractions of the Plugin.Media package: the options the app
// passes to the camera and the gallery, the picture they give back, and the interface of
// CrossMedia.Current. The size, quality, cropping and camera options are accepted and kept;
// the picture is stored as the device gave it.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Custom
    }

    public enum CameraDevice
    {
        Rear
    }

    public enum MediaPickerModalPresentationStyle
    {
        FullScreen
    }

    public class StoreCameraMediaOptions
    {
        /// <summary>Folder under the phone's Pictures folder that the photo is saved in.</summary>
        public string Directory { get; set; }

        /// <summary>File name the photo is saved as.</summary>
        public string Name { get; set; }

        public bool SaveToAlbum { get; set; }

        public bool AllowCropping { get; set; }

        public bool RotateImage { get; set; }

        public bool SaveMetaData { get; set; }

        public PhotoSize PhotoSize { get; set; }

        public int CustomPhotoSize { get; set; }

        public int CompressionQuality { get; set; }

        public CameraDevice DefaultCamera { get; set; }

        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }

        public Func<object, object> OverlayViewProvider { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CustomPhotoSize { get; set; }

        public int CompressionQuality { get; set; }
    }

    /// <summary>
    /// A picture on the phone. Each GetStream opens the file anew, and the file stays after
    /// Dispose, so a stream can still be had after the app disposes the MediaFile.
    /// </summary>
    public class MediaFile : IDisposable
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}
