/*
 * Posts returned goods to the Delivery endpoints. ReturnGoods sends a single delivery note to
 * Delivery/ReturnItem, and AllReturnGoods sends a whole driver shipment to
 * Delivery/AllReturnGoods. Each method serializes its argument as UTF-8 JSON, blocks on .Result
 * for the reply, and returns the server's boolean body. A non-success status or any exception
 * gives false, and exception messages go to the console.
 */
using System;
using System.Net.Http;
using System.Text;

using NORTALIX.Models;

using Newtonsoft.Json;

namespace NORTALIX.Services
{
    public class ReturnService : BaseService, IReturnService
    {
        public bool ReturnGoods(DeliveryNoteModel ReturnGoods)
        {
            bool result = false;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(ReturnGoods), Encoding.UTF8, "application/json");
                // Failures surfacing through .Result arrive wrapped in AggregateException, which
                // the general catch still handles.
                var response = client.PostAsync("Delivery/ReturnItem", content).Result;
                if (response.IsSuccessStatusCode)
                {
                    // The body must parse as a JSON boolean; a parse error is caught, leaving
                    // result false.
                    result = JsonConvert.DeserializeObject<bool>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return result;
        }
        public bool AllReturnGoods(DriverShipmentModel driverShipment)
        {
            bool result = false;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(driverShipment), Encoding.UTF8, "application/json");
                // Same blocking pattern as ReturnGoods, posting the whole shipment in one request.
                var response = client.PostAsync("Delivery/AllReturnGoods", content).Result;
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<bool>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    result = false;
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
