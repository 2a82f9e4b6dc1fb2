using NORTALIX.Models;

namespace NORTALIX.Droid.Natives
{
    /// <summary>
    /// Sends a GPS trace point to the server.
    /// </summary>
    public interface ILocationRest
    {
        void SaveItemAsync(GeoLocationModel item);
    }
}
