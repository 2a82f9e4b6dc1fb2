/*
 * Sends a device location to the backend. SaveItemAsync first reverse-geocodes the coordinates
 * with Xamarin.Essentials and copies district, province, post code and street address into the
 * model. It then serializes the model to JSON and posts it to Location/Tracing, relative to
 * Settings.BaseURL.
 */
using NORTALIX.Models;
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;
using System.Net.Http;  //Needed for HttpClient
using System.Linq;  //Use for FirstOrDefault extension method
using System.Collections.Generic;

namespace NORTALIX.Droid.Natives
{
    public class LocationRest : ILocationRest
	{
        private HttpClient client;
        public LocationRest()
        {
            client = new HttpClient();
            client.BaseAddress = new Uri(Settings.BaseURL);
        }

        /// <summary>
        /// Being async void, callers cannot await completion or observe failures.
        /// </summary>
        public async void SaveItemAsync(GeoLocationModel item)
        {
            // getAddress returns a four-element array in the order district, province, post code,
            // address, so every index below is present.
            var listsAddress = await getAddress(item.Latitude, item.Longitude);
            item.GeoDistrict = listsAddress.Length > 0 ? listsAddress[0] : "";
            item.GeoProvince = listsAddress.Length > 1 ? listsAddress[1] : "";
            item.GeoPostCode = listsAddress.Length > 2 ? listsAddress[2] : "";
            item.GeoAddress = listsAddress.Length > 3 ? listsAddress[3] : "";

            var json = JsonConvert.SerializeObject(item);
            var stringContent = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            // A failed post or a non-2xx status, raised by EnsureSuccessStatusCode, is only
            // written to the console.
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(Settings.BaseURL);

                var response = await client.PostAsync("Location/Tracing", stringContent);
                response.EnsureSuccessStatusCode();
            } catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns four empty strings when no placemark is found or geocoding throws, because every
        /// exception is swallowed.
        /// </summary>
        private async System.Threading.Tasks.Task<string[]> getAddress(double Latitude, double Longitude)
        {
            string geoAddress = string.Empty;
            string geoDistrict = string.Empty;
            string geoProvince = string.Empty;
            string geoPostCode = string.Empty;
            try
            {
                IEnumerable<Placemark> placemarks = await Xamarin.Essentials.Geocoding.GetPlacemarksAsync(Latitude, Longitude);

                var placemark = placemarks?.FirstOrDefault();
                if (placemark != null)
                {
                    var geocodeAddress =
                        $"AdminArea:       {placemark.AdminArea}\n" +
                        $"CountryCode:     {placemark.CountryCode}\n" +
                        $"CountryName:     {placemark.CountryName}\n" +
                        $"FeatureName:     {placemark.FeatureName}\n" +
                        $"Locality:        {placemark.Locality}\n" +
                        $"PostalCode:      {placemark.PostalCode}\n" +
                        $"SubAdminArea:    {placemark.SubAdminArea}\n" +
                        $"SubLocality:     {placemark.SubLocality}\n" +
                        $"SubThoroughfare: {placemark.SubThoroughfare}\n" +
                        $"Thoroughfare:    {placemark.Thoroughfare}\n";

                    // SubLocality is preferred; SubAdminArea is used only when it is null, and
                    // both may be null.
                    geoDistrict = placemark.SubLocality ?? placemark.SubAdminArea;
                    geoProvince = placemark.AdminArea;
                    geoPostCode = placemark.PostalCode;
                    // Null parts interpolate as empty, so "12", "Main St", null, "North" yields
                    // "12 Main St  North" with a double space.
                    geoAddress = $"{placemark.SubThoroughfare} {placemark.Thoroughfare} {placemark.SubLocality} {placemark.AdminArea}";
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
            }
            catch (Exception ex)
            {
            }

            return new string[] { geoDistrict, geoProvince, geoPostCode, geoAddress };
        }
    }
}
