using System;
using System.Threading.Tasks;

using NORTALIX.Models;

using Newtonsoft.Json;

namespace NORTALIX.Services
{
    public class OTPService : BaseService, IOTPService
    {
        /// <summary>
        /// Asks the server for a one-time code for the shipment, which it texts to the receivers of
        /// the shipment's open delivery notes. On an exception, Message holds the error text.
        /// </summary>
        public async Task<ResponseModel> SendOTP(string ShipmentNo)
        {
            ResponseModel result = new ResponseModel();
            try
            {
                var response = await client.GetAsync($"OTP/SendOTP/{encodeUri(ShipmentNo)}");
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
        /// Checks a typed code against the last one sent for the signed-in driver; Success only
        /// when it is that code and not used before.
        /// </summary>
        public async Task<ResponseModel> VerifyOTP(string OTPCode)
        {
            ResponseModel result = new ResponseModel();
            try
            {
                var response = await client.GetAsync($"OTP/VerifyOTP/{encodeUri(OTPCode)}");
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
    }
}
