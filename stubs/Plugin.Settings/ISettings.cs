// Stands in for Plugin.Settings.Abstractions.ISettings of the Plugin.Settings package:
// the overloads that 001_NORTALIX/src/Settings.cs calls (string, double, int, bool).
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);

        double GetValueOrDefault(string key, double defaultValue);

        int GetValueOrDefault(string key, int defaultValue);

        bool GetValueOrDefault(string key, bool defaultValue);

        void AddOrUpdateValue(string key, string value);

        void AddOrUpdateValue(string key, double value);

        void AddOrUpdateValue(string key, int value);

        void AddOrUpdateValue(string key, bool value);
    }
}
