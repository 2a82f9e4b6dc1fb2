// Part of the Plugin.Media stand-in: what the phone's user gives the camera and the gallery,
// set by the console launcher and by tests.
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Plugin.Media
{
    public static class DeviceInputs
    {
        /// <summary>
        /// Paths of the pictures the user photographs or chooses, in order; TakePhotoAsync and
        /// PickPhotoAsync each take the next one.
        /// </summary>
        public static readonly ConcurrentQueue<string> Pictures = new ConcurrentQueue<string>();

        /// <summary>False takes the camera away: IsCameraAvailable and IsTakePhotoSupported follow it.</summary>
        public static bool CameraAvailable = true;

        /// <summary>NORTALIX_DEVICE if set, else &lt;LocalApplicationData&gt;/nortalix-device; read on each use.</summary>
        internal static string DeviceRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("NORTALIX_DEVICE");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "nortalix-device");
                }
                return root;
            }
        }
    }
}
