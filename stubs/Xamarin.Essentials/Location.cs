// Stands in for Xamarin.Essentials.Location and DistanceUnits of the Xamarin.Essentials package.
using System;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    public class Location
    {
        // Mean radius of the Earth.
        const double EarthRadiusKilometers = 6371.0;
        const double KilometersPerMile = 1.609344;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>Metres above sea level, if the GPS gives it.</summary>
        public double? Altitude { get; set; }

        /// <summary>Metres, if the GPS gives it.</summary>
        public double? Accuracy { get; set; }

        /// <summary>Metres per second, if the GPS gives it.</summary>
        public double? Speed { get; set; }

        /// <summary>The great-circle (haversine) distance between two points given in degrees.</summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double lat1 = ToRadians(latitudeStart);
            double lat2 = ToRadians(latitudeEnd);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(longitudeEnd - longitudeStart);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double kilometers = 2 * EarthRadiusKilometers * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            return units == DistanceUnits.Miles ? kilometers / KilometersPerMile : kilometers;
        }

        static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
