// Stands in for Xamarin.Forms.Maps.Distance of the Xamarin.Forms.Maps package.
namespace Xamarin.Forms.Maps
{
    public struct Distance
    {
        /// <summary>
        /// This constructor is private here, unlike Xamarin.Forms.Maps, where it is public.
        /// </summary>
        Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers
        {
            get { return Meters / 1000; }
        }

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers * 1000);
        }
    }
}
