using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace NORTALIX.Services
{
    /// <summary>
    /// Base of the services that call the app API: one client on Settings.BaseURL that asks for
    /// JSON and sends the signed-in driver's bearer token.
    /// </summary>
    public class BaseService
    {
        protected HttpClient client;

        public BaseService()
        {
            client = new HttpClient
            {
                BaseAddress = new Uri(Settings.BaseURL)
            };
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (!string.IsNullOrEmpty(Settings.BearerToken))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.BearerToken);
            }
        }

        /// <summary>
        /// Makes a text safe as one path segment: its ISO-8859-1 bytes in Base64, which the
        /// server decodes.
        /// </summary>
        public static string encodeUri(string plainText)
        {
            byte[] bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(plainText);
            return Convert.ToBase64String(bytes);
        }
    }
}
