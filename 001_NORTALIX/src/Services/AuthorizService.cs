using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using NORTALIX.Models;

using Newtonsoft.Json;

namespace NORTALIX.Services
{
    public class AuthorizService : BaseService, IAuthorizService
    {
        /// <summary>
        /// The app version the server expects. Returns an empty string when the call fails.
        /// </summary>
        public string GetAppVersion()
        {
            string version = string.Empty;
            try
            {
                HttpResponseMessage response = client.GetAsync("Authoriz/GetAppVersion").Result;
                if (response.IsSuccessStatusCode)
                {
                    version = JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return version;
        }

        /// <summary>
        /// Signs a user in with the device's push token. The answer says in IsAuthorize whether
        /// the name and password were right; a failed call gives an empty, unauthorised model.
        /// </summary>
        public async Task<UserLoginModel> GetUserInfo(string UserName, string Password, string Token)
        {
            UserLoginModel result = new UserLoginModel();
            var login = new UserLoginModel
            {
                UserName = UserName,
                Password = Password,
                DeviceID = Token
            };
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("Authoriz/GetUserInfo", content);
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<UserLoginModel>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Records the device a user signs in from; returns the server's message.
        /// </summary>
        public async Task<string> RegisterDevice(string LoginName, string DeviceID)
        {
            string result = string.Empty;
            var device = new UserLoginModel
            {
                UserName = LoginName,
                DeviceID = DeviceID
            };
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(device), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("Authoriz/RegisterDevice", content);
                if (response.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Saves a user's profile. True only when the server answers with a success status and a
        /// body of true.
        /// </summary>
        public bool RegisterUser(UserLoginModel UserProfile)
        {
            bool result = false;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(UserProfile), Encoding.UTF8, "application/json");
                var response = client.PostAsync("Authoriz/RegisterUser", content).Result;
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
    }
}
