// Stand-in for the phone's storage: one folder on this machine, set by NORTALIX_DEVICE.
using System;
using System.IO;

namespace Android.StandIn
{
    public static class DeviceStorage
    {
        /// <summary>
        /// NORTALIX_DEVICE when set, else a folder in the user's local data.
        /// </summary>
        public static string Root
        {
            get
            {
                var root = System.Environment.GetEnvironmentVariable("NORTALIX_DEVICE");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "nortalix-device");
                return root;
            }
        }
    }
}
