// Stand-in for Xam.Plugins.Settings: string settings kept as JSON in settings.json of the data
// folder (CALVIRIX_DATA, default CALVIRIX under the user's local application data), so that a new
// start finds what the last one stored, as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);

        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        /// <summary>The phone's data folder, where the settings file lies.</summary>
        public static string DataFolder =>
            Environment.GetEnvironmentVariable("CALVIRIX_DATA") is string folder && folder.Length > 0
                ? folder
                : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALVIRIX");
    }

    internal class FileSettings : ISettings
    {
        private string _path;
        private DateTime _written;
        private Dictionary<string, string> _values;

        /// <summary>The values of the data folder's file, read again when the folder or the file changes.</summary>
        private Dictionary<string, string> Values
        {
            get
            {
                var path = System.IO.Path.Combine(CrossSettings.DataFolder, "settings.json");
                var written = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (path != _path || written != _written)
                {
                    _path = path;
                    _written = written;
                    _values = written != DateTime.MinValue
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (this)
                return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            lock (this)
            {
                Values[key] = value;
                Directory.CreateDirectory(CrossSettings.DataFolder);
                File.WriteAllText(_path, JsonConvert.SerializeObject(_values));
                _written = File.GetLastWriteTimeUtc(_path);
            }
            return true;
        }
    }
}
