// Stands in for Plugin.Media.CrossMedia of the Plugin.Media package: the phone's camera and
// gallery. What the user photographs or chooses comes from DeviceInputs.Pictures.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly IMedia current = new DeviceMedia();

        public static IMedia Current
        {
            get { return current; }
        }

        sealed class DeviceMedia : IMedia
        {
            public bool IsCameraAvailable
            {
                get { return DeviceInputs.CameraAvailable; }
            }

            public bool IsTakePhotoSupported
            {
                get { return DeviceInputs.CameraAvailable; }
            }

            public bool IsPickPhotoSupported
            {
                get { return true; }
            }

            public Task<bool> Initialize()
            {
                return Task.FromResult(true);
            }

            /// <summary>
            /// The camera saves the next picture in DeviceInputs.Pictures as
            /// &lt;device root&gt;/sdcard/Pictures/[Directory/]Name (Name_1, Name_2, ... when taken
            /// before); Name defaults to the picture's own file name and, without an extension,
            /// gets the picture's. None queued: the user cancelled, null.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                if (!DeviceInputs.CameraAvailable)
                {
                    throw new NotSupportedException("No camera available.");
                }
                string picture;
                if (!DeviceInputs.Pictures.TryDequeue(out picture))
                {
                    return Task.FromResult<MediaFile>(null);
                }
                string folder = Path.Combine(DeviceInputs.DeviceRoot, "sdcard", "Pictures");
                if (!string.IsNullOrEmpty(options?.Directory))
                {
                    folder = Path.Combine(folder, options.Directory);
                }
                string name = string.IsNullOrEmpty(options?.Name) ? Path.GetFileName(picture) : options.Name;
                if (!Path.HasExtension(name))
                {
                    name += Path.GetExtension(picture);
                }
                string saved = Path.Combine(folder, name);
                // A picture already there is kept: the new one gets the next free "_n" name.
                for (int n = 1; File.Exists(saved); n++)
                {
                    saved = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + "_" + n + Path.GetExtension(name));
                }
                Directory.CreateDirectory(folder);
                File.Copy(picture, saved);
                return Task.FromResult(new MediaFile(saved));
            }

            /// <summary>
            /// The gallery gives the next picture in DeviceInputs.Pictures where it is; none queued:
            /// the user cancelled, null.
            /// </summary>
            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                string picture;
                if (!DeviceInputs.Pictures.TryDequeue(out picture))
                {
                    return Task.FromResult<MediaFile>(null);
                }
                return Task.FromResult(new MediaFile(Path.GetFullPath(picture)));
            }
        }
    }
}
