// Stands in for Xamarin.Essentials.Geolocation of the Xamarin.Essentials package: the phone's
// GPS, given by DeviceInputs.Gps.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>The GPS's fix, or null while it has none.</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(DeviceInputs.Gps);
        }
    }
}
