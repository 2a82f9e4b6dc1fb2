// Part of the ZXing.Net.Mobile stand-in (its Android library): the codes the phone's camera sees, set by the console
// launcher and by tests.
using System.Collections.Concurrent;

namespace ZXing.Mobile
{
    public static class DeviceInputs
    {
        /// <summary>The codes put before the camera, in order; each Scan takes the next one.</summary>
        public static readonly ConcurrentQueue<string> Codes = new ConcurrentQueue<string>();
    }
}
