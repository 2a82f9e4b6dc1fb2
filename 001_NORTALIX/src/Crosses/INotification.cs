/*
 * Declares a single call that returns the device token string.
 */
namespace NORTALIX.Crosses
{
    public interface INotification
    {
        string GetDeviceToken();
    }
}
