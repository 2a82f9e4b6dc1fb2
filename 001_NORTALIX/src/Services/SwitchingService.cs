/*
 * Sends delivery and shipment switching updates and looks up ShipToAltModel entries through the
 * Switching endpoints. The two update methods await their POSTs and return a string in every case:
 * the server's reply, the text "Internal server Error" on a non-success status, or the exception's
 * message. GetShipToSwitching resets the client's Accept header to JSON and joins ShippingCode and
 * ShipToCode with '|' before encoding them. It returns an empty list on a non-success status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using NORTALIX.Models;

using Newtonsoft.Json;

namespace NORTALIX.Services
{
    public class SwitchingService : BaseService, ISwitchingService
    {
        public async Task<string> UpdateDeliverySwitching(DeliveryNoteModel delivery, Double latitude, Double longitude)
        {
            string OutBound = string.Empty;
            // The coordinates are written onto the caller's delivery object before serializing, so
            // the change remains after the call.
            delivery.Latitude = latitude;
            delivery.Longitude = longitude;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(delivery), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("Switching/UpdateDeliverySwitching", content);
                if (response.IsSuccessStatusCode)
                {
                    // The body must be a JSON string literal; a parse error falls into the catch,
                    // which returns the exception message instead.
                    OutBound = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    OutBound = "Internal server Error";
                }
            }
            catch (Exception e)
            {
                OutBound = e.Message;
            }
            return OutBound;
        }

        /// <summary>
        /// Same three-way result as UpdateDeliverySwitching, but it posts the whole shipment
        /// unchanged.
        /// </summary>
        public async Task<string> UpdateSwitching(DriverShipmentModel shipment)
        {
            string OutBound = string.Empty;

            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(shipment), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("Switching/UpdateSwitching", content);
                if (response.IsSuccessStatusCode)
                {
                    OutBound = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    OutBound = "Internal server Error";
                }
            }
            catch (Exception e)
            {
                OutBound = e.Message;
            }
            return OutBound;
        }

        public async Task<List<ShipToAltModel>> GetShipToSwitching(string ShippingCode, string ShipToCode)
        {
            List<ShipToAltModel> ShipTo = new List<ShipToAltModel>();

            // Clearing and re-adding the header leaves exactly one JSON Accept entry, whatever
            // earlier calls left on the client.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // "A1" and "B2" become the encoded form of "A1|B2" in the path.
            string param = encodeUri(ShippingCode + "|" + ShipToCode);

            // There is no try/catch here, so network or parse exceptions fault the returned task
            // and reach the caller.
            HttpResponseMessage response = await client.GetAsync($"Switching/GetShipToSwitching/{param}");
            if (response.IsSuccessStatusCode)
            {
                ShipTo = JsonConvert.DeserializeObject<List<ShipToAltModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                System.Console.WriteLine("Internal server Error");
            }

            return ShipTo;
        }
    }
}
