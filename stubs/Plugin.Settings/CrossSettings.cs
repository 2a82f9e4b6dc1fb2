// Stands in for Plugin.Settings.CrossSettings of the Plugin.Settings package.
// The phone keeps the app's settings in a file of its own; here that file is
// <device root>/data/settings.json, the device root being the environment variable
// NORTALIX_DEVICE if set, else <LocalApplicationData>/nortalix-device.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly ISettings current = new FileSettings();

        public static ISettings Current
        {
            get { return current; }
        }

        /// <summary>
        /// Every call reads (and a change writes) the file, so a changed NORTALIX_DEVICE or a file
        /// edited between runs is seen at once.
        /// </summary>
        sealed class FileSettings : ISettings
        {
            static readonly object fileLock = new object();

            public string GetValueOrDefault(string key, string defaultValue)
            {
                return Get(key, defaultValue);
            }

            public double GetValueOrDefault(string key, double defaultValue)
            {
                return Get(key, defaultValue);
            }

            public int GetValueOrDefault(string key, int defaultValue)
            {
                return Get(key, defaultValue);
            }

            public bool GetValueOrDefault(string key, bool defaultValue)
            {
                return Get(key, defaultValue);
            }

            public void AddOrUpdateValue(string key, string value)
            {
                Set(key, value == null ? null : JsonValue.Create(value));
            }

            public void AddOrUpdateValue(string key, double value)
            {
                Set(key, JsonValue.Create(value));
            }

            public void AddOrUpdateValue(string key, int value)
            {
                Set(key, JsonValue.Create(value));
            }

            public void AddOrUpdateValue(string key, bool value)
            {
                Set(key, JsonValue.Create(value));
            }

            static string FilePath
            {
                get
                {
                    string root = Environment.GetEnvironmentVariable("NORTALIX_DEVICE");
                    if (string.IsNullOrEmpty(root))
                    {
                        root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "nortalix-device");
                    }
                    return Path.Combine(root, "data", "settings.json");
                }
            }

            static JsonObject Load(string path)
            {
                if (!File.Exists(path))
                {
                    return new JsonObject();
                }
                return (JsonObject)JsonNode.Parse(File.ReadAllText(path));
            }

            // A stored value of another type than the one asked for gives the default.
            static T Get<T>(string key, T defaultValue)
            {
                lock (fileLock)
                {
                    JsonNode node;
                    T value;
                    if (Load(FilePath).TryGetPropertyValue(key, out node) && node is JsonValue && node.AsValue().TryGetValue(out value))
                    {
                        return value;
                    }
                    return defaultValue;
                }
            }

            // A null string removes the key, so the next read gives the caller's default.
            static void Set(string key, JsonNode value)
            {
                lock (fileLock)
                {
                    string path = FilePath;
                    JsonObject values = Load(path);
                    if (value == null)
                    {
                        values.Remove(key);
                    }
                    else
                    {
                        values[key] = value;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                }
            }
        }
    }
}
