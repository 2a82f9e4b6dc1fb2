// Stands in for Xamarin.Essentials.Geocoding, Placemark and FeatureNotSupportedException of the
// Xamarin.Essentials package. This phone has no geocoder service, so no address is found.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Placemark
    {
        public string AdminArea { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public string FeatureName { get; set; }

        public string Locality { get; set; }

        public string PostalCode { get; set; }

        public string SubAdminArea { get; set; }

        public string SubLocality { get; set; }

        public string SubThoroughfare { get; set; }

        public string Thoroughfare { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public static class Geocoding
    {
        /// <summary>The addresses at a point: none, as the phone has no geocoder.</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            return Task.FromResult<IEnumerable<Placemark>>(new List<Placemark>());
        }
    }
}
