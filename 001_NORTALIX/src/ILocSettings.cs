/*
 * Declares two parameterless actions: opening settings and sending location.
 */
namespace NORTALIX
{
    public interface ILocSettings
    {
        void OpenSettings();
        void SendLocation();
    }
}
