/*
 * Wraps the Shipment, Forms and Report endpoints that list a driver's shipments, change shipment
 * status, and create or cancel queue bookings (SMQ, SmartQ, CDASQ/CDAS). Most methods use the
 * inherited client, serialize requests as UTF-8 JSON, block on .Result, and fall back to an empty
 * model, an empty list, false or an empty string on a failed status or an exception. The
 * UpdateStatus overloads and ReAcceptDriver return a ResponseModel carrying the exception message
 * on failure. GetSmartQDetail clears the client's Accept headers, and that change persists for
 * later calls on the same client. SendInterfaceDocumentDN builds its own HttpClient with a bearer
 * token.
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
    public class ShipmentService : BaseService, IShipmentService
    {
        /// <summary>
        /// Returns the driver's shipment list, or the empty list on a non-success status or an
        /// exception.
        /// </summary>
        public IEnumerable<DriverShipmentModel> GetOnHand(string DriverLicense)
        {
            IEnumerable<DriverShipmentModel> ShipmentDriver = new List<DriverShipmentModel>();
            // The license is run through encodeUri because it becomes a path segment rather than a
            // query value.
            string param = encodeUri(DriverLicense);
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive; the body is then read
                // by ReadAsStringAsync, and the using statement disposes the response afterwards.
                using (HttpResponseMessage response = client.GetAsync($"Shipment/GetByDriver/{param}",
                                                                      HttpCompletionOption.ResponseHeadersRead).Result)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        ShipmentDriver = JsonConvert.DeserializeObject<IEnumerable<DriverShipmentModel>>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (HttpRequestException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return ShipmentDriver;
        }
        /// <summary>
        /// Delegates with an empty delivery note list, so the posted shipment carries no notes.
        /// </summary>
        public async Task<ResponseModel> UpdateStatus(string ShipmentNo, string Status, string RejectReason)
        {
            return await UpdateStatus(ShipmentNo, Status, new List<DeliveryNoteModel>(), RejectReason);
        }
        /// <summary>
        /// Builds the posted DriverShipmentModel from these four arguments only; every other field
        /// keeps whatever the new model sets.
        /// </summary>
        public async Task<ResponseModel> UpdateStatus(string ShipmentNo, string Status, List<DeliveryNoteModel> DeliveryNotes, string RejectReason)
        {
            ResponseModel result = new ResponseModel();

            var shipment = new DriverShipmentModel();
            shipment.ShipmentNo = ShipmentNo;
            shipment.ShipmentStatus = Status;
            shipment.DeliveryNotes = DeliveryNotes;
            shipment.RejectReason = RejectReason;

            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(shipment), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("Shipment/UpdateStatus", content);
                // A non-success status leaves result as the fresh ResponseModel, with no Message
                // set.
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception e)
            {
                // Only the exception text is kept; other fields stay as the new ResponseModel has
                // them.
                result.Message = e.Message;
            }
            return result;
        }

        /// <summary>
        /// Sends only the shipment's DriverLicense, as DriverCode, and its ShipmentNo. The POST
        /// blocks on .Result despite the async signature, so the calling thread waits; only the
        /// body read is awaited.
        /// </summary>
        public async Task<ResponseModel> ReAcceptDriver(DriverShipmentModel Shipment)
        {
            ResponseModel result = new ResponseModel();
            ShipmentModel req = new ShipmentModel()
            {
                DriverCode = Shipment.DriverLicense,
                ShipmentNo = Shipment.ShipmentNo
            };

            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");
                var response = client.PostAsync("Shipment/ReAcceptDriver", content).Result;
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception e)
            {
                result.Message = e.Message;
            }
            return result;
        }
        /// <summary>
        /// Posts the whole shipment and returns the server's boolean. A non-success status or an
        /// exception gives false, and exceptions are logged.
        /// </summary>
        public bool UpdateReturnProduct(DriverShipmentModel driverShipment)
        {
            bool result = false;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(driverShipment), Encoding.UTF8, "application/json");
                var response = client.PostAsync("Shipment/UpdateReturnProduct", content).Result;

                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<bool>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// truckLicense is placed into the path as given. Returns an empty TruckGPSDataModel on a
        /// non-success status or an exception.
        /// </summary>
        public TruckGPSDataModel GetLatLngTruckAPI(string truckLicense)
        {
            var result = new TruckGPSDataModel();

            try
            {
                using (HttpResponseMessage response = client.GetAsync($"Shipment/GetLatLngTruckAPI/{truckLicense}",
                                                                      HttpCompletionOption.ResponseHeadersRead).Result)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        result = JsonConvert.DeserializeObject<TruckGPSDataModel>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (HttpRequestException e)
            {
                // Both catch blocks replace result with a new empty model before logging.
                result = new TruckGPSDataModel();
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                result = new TruckGPSDataModel();
                Console.WriteLine(e.Message);
            }
            return result;
        }
        /// <summary>
        /// Requests a document from the Forms endpoint and reports only whether the request threw.
        /// The status code is never checked, so any HTTP reply counts as success.
        /// </summary>
        public async Task<bool> SendInterfaceDocumentDN(string ShipmentNo,string deliveryNo)
        {
            bool success = true;
            // The two values are joined with '|' before encoding, so "S1" and "D2" are sent as the
            // encoded form of "S1|D2".
            string param = encodeUri(ShipmentNo +"|" + deliveryNo);
            try
            {
                // A separate client is used here because this call targets Settings.BaseWebURL
                // with a bearer token, not the inherited client's base.
                var service = new HttpClient
                {
                    BaseAddress = new Uri(Settings.BaseWebURL)
                };
                service.DefaultRequestHeaders.Accept.Clear();
                service.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                service.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.BearerToken);
                // Only the headers are awaited, and the response is neither read nor disposed.
                await service.GetAsync($"Forms/GetPDFCompleteShipment/{param}",
                                       HttpCompletionOption.ResponseHeadersRead);
            }
            catch (HttpRequestException e)
            {
                // Only HttpRequestException is caught; other exceptions fault the returned task
                // and reach the caller.
                success = false;
                Console.WriteLine(e.Message);
            }

            return success;
        }
        /// <summary>
        /// Returns the server's boolean; a non-success status or any exception gives false, and
        /// nothing is logged.
        /// </summary>
        public bool UpdateSMQBooking(SMQBookingModel smqBooking)
        {
            bool bSuccess = false;

            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(smqBooking), Encoding.UTF8, "application/json");

                var response = client.PostAsync("Shipment/UpdateSMQBooking", content).Result;

                if (response.IsSuccessStatusCode)
                {
                    bSuccess = JsonConvert.DeserializeObject<bool>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    bSuccess = false;
                }
            }
            catch(Exception)
            {
                bSuccess = false;
            }

            return bSuccess;
        }

        /// <summary>
        /// Same pattern as GetOnHand, against Shipment/GetSmartQ with the encoded license.
        /// </summary>
        public IEnumerable<DriverShipmentModel> GetSmartQ(string DriverLicense)
        {
            IEnumerable<DriverShipmentModel> ShipmentDriver = new List<DriverShipmentModel>();
            string param = encodeUri(DriverLicense);
            try
            {
                using (HttpResponseMessage response = client.GetAsync($"Shipment/GetSmartQ/{param}",
                                                                       HttpCompletionOption.ResponseHeadersRead).Result)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        ShipmentDriver = JsonConvert.DeserializeObject<IEnumerable<DriverShipmentModel>>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (HttpRequestException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return ShipmentDriver;
        }

        /// <summary>
        /// The cancel request is an SMQBookingModel holding only ShipmentNo and ChannelId; it
        /// returns the server's boolean, or false on failure.
        /// </summary>
        public bool DeleteSMQBooking(string ShipmentNo, string ChannelId)
        {
            bool result = false;
            SMQBookingModel cancelSMQ = new SMQBookingModel();
            cancelSMQ.ShipmentNo = ShipmentNo;
            cancelSMQ.ChannelId = ChannelId;

            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(cancelSMQ), Encoding.UTF8, "application/json");

                var httpResponse = client.PostAsync("Shipment/DeleteSMQBooking", content).Result;

                if (httpResponse.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<bool>(httpResponse.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Cancels the reservation in the queue system with the signed-in driver's token; the
        /// answer is the server's text ("success" when cancelled), or empty on failure.
        /// </summary>
        public string DeleteSmartQ(string reservedNo)
        {
            // The request pairs the reservation number with the token currently in
            // Settings.BearerToken.
            var cancel = new DeleteSmartQModel { token = Settings.BearerToken, reservedNo = reservedNo };
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(cancel), Encoding.UTF8, "application/json");
                var response = client.PostAsync("Shipment/DeleteSmartQ", content).Result;
                if (response.IsSuccessStatusCode)
                {
                    // The body must be a JSON string literal such as "success"; a parse error is
                    // caught and yields the empty string.
                    return JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            // Reached on a non-success status or after a logged exception.
            return string.Empty;
        }

        public SMQBookingModel GetSmartQDetail(string ShipmentNo, string ChannelId)
        {
            SMQBookingModel result = new SMQBookingModel();
            // The values are joined with '|' and not passed through encodeUri, so "S1" and "C3"
            // give the path segment "S1|C3".
            var param = ShipmentNo + "|" + ChannelId;

            // Clearing Accept on the inherited client removes the JSON Accept header for this
            // request and every later one on that client until something adds it back.
            client.DefaultRequestHeaders.Accept.Clear();

            try
            {
                HttpResponseMessage response = client.GetAsync($"Report/GetSmartQDetailMobile/{param}",
                                                                HttpCompletionOption.ResponseHeadersRead).Result;
                if (response.IsSuccessStatusCode)
                {
                    // Returns the new empty SMQBookingModel on a non-success status or an
                    // exception.
                    result = JsonConvert.DeserializeObject<SMQBookingModel>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as GetOnHand, against Shipment/GetCDASQ with the encoded license.
        /// </summary>
        public IEnumerable<DriverShipmentModel> GetCDASQ(string DriverLicense)
        {
            IEnumerable<DriverShipmentModel> ShipmentDriver = new List<DriverShipmentModel>();
            string param = encodeUri(DriverLicense);
            try
            {
                using (HttpResponseMessage response = client.GetAsync($"Shipment/GetCDASQ/{param}",
                                                                       HttpCompletionOption.ResponseHeadersRead).Result)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        ShipmentDriver = JsonConvert.DeserializeObject<IEnumerable<DriverShipmentModel>>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (HttpRequestException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return ShipmentDriver;
        }

        /// <summary>
        /// Returns the server's boolean; a non-success status or any exception gives false, with
        /// nothing logged.
        /// </summary>
        public bool InsertCDASBooking(CDASBookingModel cdasBooking)
        {
            bool bSuccess = false;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(cdasBooking), Encoding.UTF8, "application/json");

                var response = client.PostAsync("Shipment/InsertCDASBooking", content).Result;

                if (response.IsSuccessStatusCode)
                {
                    bSuccess = JsonConvert.DeserializeObject<bool>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    bSuccess = false;
                }
            }
            catch (Exception)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// The delete request is a CDASBookingModel holding only ShipmentNo and PlantNo; it returns
        /// the server's boolean, or false on failure.
        /// </summary>
        public bool DeleteCDASBooking(string ShipmentNo, string plantNo)
        {
            bool result = false;
            CDASBookingModel delCDASBooking = new CDASBookingModel();
            delCDASBooking.ShipmentNo = ShipmentNo;
            delCDASBooking.PlantNo = plantNo;

            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(delCDASBooking), Encoding.UTF8, "application/json");

                var httpResponse = client.PostAsync("Shipment/DeleteCDASBooking", content).Result;

                if (httpResponse.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<bool>(httpResponse.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
    }
}
