/*
 * Declares a synchronous address lookup from latitude and longitude.
 */
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface IHereMapService
    {
        HereMapResponseModel RequestAddress(double Latitude, double Longitude);
    }
}
