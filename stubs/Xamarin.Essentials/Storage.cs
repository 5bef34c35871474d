// Stand-in for Xamarin.Essentials Preferences, SecureStorage and FileSystem: values are kept in small JSON
// files (preferences.json, securestorage.json) in DeviceHost.DataDirectory, so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    internal class JsonStore
    {
        private readonly string _fileName;
        private string _path;
        private Dictionary<string, string> _values;

        public JsonStore(string fileName)
        {
            _fileName = fileName;
        }

        public string Get(string key)
        {
            lock (this)
            {
                return Values.TryGetValue(key, out var value) ? value : null;
            }
        }

        public void Set(string key, string value)
        {
            lock (this)
            {
                if (value == null)
                {
                    Values.Remove(key);
                }
                else
                {
                    Values[key] = value;
                }

                Save();
            }
        }

        public bool Remove(string key)
        {
            lock (this)
            {
                var removed = Values.Remove(key);
                Save();
                return removed;
            }
        }

        private Dictionary<string, string> Values
        {
            get
            {
                // Reloaded when the host points DataDirectory elsewhere.
                var path = Path.Combine(DeviceHost.DataDirectory, _fileName);
                if (_values == null || _path != path)
                {
                    _path = path;
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }

                return _values;
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class Preferences
    {
        private static readonly JsonStore _store = new JsonStore("preferences.json");

        public static void Remove(string key) => _store.Remove(key);

        public static string Get(string key, string defaultValue) => _store.Get(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(_store.Get(key), out var value) ? value : defaultValue;

        public static int Get(string key, int defaultValue) =>
            int.TryParse(_store.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static double Get(string key, double defaultValue) =>
            double.TryParse(_store.Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) =>
            DateTime.TryParse(_store.Get(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;

        /// <summary>A null value removes the key.</summary>
        public static void Set(string key, string value) => _store.Set(key, value);

        public static void Set(string key, bool value) => _store.Set(key, value.ToString());

        public static void Set(string key, int value) => _store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => _store.Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        /// <summary>
        /// Stored as round-trip text, where Xamarin.Essentials stores DateTime.ToBinary's number.
        /// </summary>
        public static void Set(string key, DateTime value) => _store.Set(key, value.ToString("o", CultureInfo.InvariantCulture));
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Values go into securestorage.json as plain text, unlike Xamarin.Essentials, which
        /// encrypts them with the platform keystore.
        /// </summary>
        private static readonly JsonStore _store = new JsonStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(_store.Get(key));

        /// <summary>A null value removes the key.</summary>
        public static Task SetAsync(string key, string value)
        {
            _store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => _store.Remove(key);
    }

    public static class FileSystem
    {
        public static string CacheDirectory => DeviceHost.Directory("cache");
    }
}
