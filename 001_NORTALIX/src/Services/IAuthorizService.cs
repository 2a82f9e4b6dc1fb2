/*
 * Declares the calls for app version lookup, user sign-in with credentials and a token, device
 * registration, and user registration.
 */
using System.Threading.Tasks;
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface IAuthorizService
    {
        string GetAppVersion();

        Task<UserLoginModel> GetUserInfo( string UserName, string Password, string Token );

        Task<string> RegisterDevice( string LoginName, string DeviceID );

        bool RegisterUser( UserLoginModel UserProfile );
    }
}
