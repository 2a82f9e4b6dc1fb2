// Stands in for Xamarin.Forms.Maps.MapSpan of the Xamarin.Forms.Maps package: a region of the
// map, a centre and the degrees of latitude and longitude it spans.
using System;

namespace Xamarin.Forms.Maps
{
    public sealed class MapSpan
    {
        // Mean radius of the Earth.
        const double EarthRadiusMeters = 6371000;

        MapSpan(Position center, Distance radius, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            Radius = radius;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>
        /// The region reaching radius from the centre each way: 2 * radius of latitude, and the
        /// same distance of longitude at the centre's latitude (wider towards the poles).
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latitudeDegrees = 2 * radius.Meters / EarthRadiusMeters * 180 / Math.PI;
            double longitudeDegrees = Math.Min(360, latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180));
            return new MapSpan(center, radius, latitudeDegrees, longitudeDegrees);
        }
    }
}
