/*
 * Declares version, build and country lookups, closing the app, and opening location source
 * settings.
 */
namespace NORTALIX.Crosses
{
    public interface IBuildVersion
    {
        string GetVersionNumber();

        string GetBuildNumber();

        string GetAppCountry();

        void CloseApplication();

        void LocationSourceSettings();
    }
}
