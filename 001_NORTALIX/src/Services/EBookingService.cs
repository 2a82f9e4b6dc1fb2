using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using NORTALIX.Models;

using Newtonsoft.Json;

namespace NORTALIX.Services
{
    public class EBookingService : BaseService, IEBookingService
    {
        /// <summary>
        /// Posts the booking; the result is the server string (the booking number), "Internal
        /// server Error" for an error status, or the exception message.
        /// </summary>
        public async Task<string> CreateBooking(EBookingModel Booking)
        {
            string OutBound = string.Empty;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(Booking), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("EBooking/CreateBooking", content);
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
    }
}
