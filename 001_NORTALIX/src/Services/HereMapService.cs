/*
 * Reverse-geocodes a latitude and longitude pair into a HereMapResponseModel through the client
 * inherited from BaseService. The constructor reads the credentials and base URL from Settings,
 * sets the client's BaseAddress, and adds a JSON Accept header. RequestAddress then issues a
 * blocking GET against a path relative to that base.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;

using NORTALIX.Models;

using Newtonsoft.Json;

namespace NORTALIX.Services
{
    public class HereMapService : BaseService, IHereMapService
    {
        string appId = string.Empty;
        string appCode = string.Empty;
        string apiKey = string.Empty;
        string baseUrl = string.Empty;
        public HereMapService()
        {
            appId = Settings.HereMapAppId;
            appCode = Settings.HereMapAppCode;
            apiKey = Settings.HereMapApiKey;
            baseUrl = Settings.HereUrl;
            // This must be set before any request, because RequestAddress passes only a relative
            // path.
            client.BaseAddress = new Uri(baseUrl);

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        /// <summary>
        /// Returns an empty model rather than null when the request throws or the status is not
        /// success; exceptions are written to the console.
        /// </summary>
        public HereMapResponseModel RequestAddress(double Latitude, double Longitude)
        {
            HereMapResponseModel result = new HereMapResponseModel();
            try
            {
                // InvariantCulture keeps '.' as the decimal point in prox, so 13.75 and 100.5
                // become "13.75,100.5" on any device locale. Calling .Result blocks until the
                // response arrives.
                HttpResponseMessage response = client.GetAsync(string.Format(CultureInfo.InvariantCulture,
                                                                             "6.2/reversegeocode.json?apiKey={0}" +
                                                                             "&mode=retrieveAddresses" +
                                                                             "&prox={1},{2}",
                                                                               apiKey,
                                                                               Latitude,
                                                                               Longitude)).Result;

                if (response.IsSuccessStatusCode)
                {
                    response.EnsureSuccessStatusCode();
                    result = JsonConvert.DeserializeObject<HereMapResponseModel>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return result;
        }
    }
}
