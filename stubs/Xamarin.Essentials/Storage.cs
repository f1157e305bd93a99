// Stand-in for Xamarin.Essentials Preferences and SecureStorage (package Xamarin.Essentials).
// Values are kept in two JSON files under a data folder (STANDIN_DATA_DIR, default a folder under the
// system temp dir), so a second launch finds the first one's values, as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Preferences and SecureStorage each own one JsonFileStore. Every call works out the folder
    /// again, reads the whole file into a dictionary, changes it and writes it all back, under that
    /// store's lock. Setting a key to null removes it, so ContainsKey then gives false.
    /// </summary>
    public static class Preferences
    {
        static readonly JsonFileStore Store = new JsonFileStore("preferences.json");

        public static bool ContainsKey(string key) => Store.Get(key) != null;

        public static string Get(string key, string defaultValue) => Store.Get(key) ?? defaultValue;

        public static void Set(string key, string value) => Store.Set(key, value);

        public static void Remove(string key) => Store.Remove(key);

        public static void Clear() => Store.Clear();
    }

    public static class SecureStorage
    {
        static readonly JsonFileStore Store = new JsonFileStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            // A null value removes the key in this stub, whereas Xamarin.Essentials'
            // SecureStorage.SetAsync throws ArgumentNullException for it.
            Store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Store.Remove(key);

        public static void RemoveAll() => Store.Clear();
    }

    class JsonFileStore
    {
        readonly string _fileName;
        readonly object _lock = new object();

        public JsonFileStore(string fileName) => _fileName = fileName;

        string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("STANDIN_DATA_DIR");
                if (string.IsNullOrWhiteSpace(folder))
                    folder = Path.Combine(Path.GetTempPath(), "zensano-standin-data");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, _fileName);
            }
        }

        Dictionary<string, string> Read()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        void Write(Dictionary<string, string> values) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));

        public string Get(string key)
        {
            lock (_lock)
                return Read().TryGetValue(key, out var value) ? value : null;
        }

        public void Set(string key, string value)
        {
            lock (_lock)
            {
                var values = Read();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Write(values);
            }
        }

        public bool Remove(string key)
        {
            lock (_lock)
            {
                var values = Read();
                var removed = values.Remove(key);
                Write(values);
                return removed;
            }
        }

        public void Clear()
        {
            lock (_lock)
                Write(new Dictionary<string, string>());
        }
    }
}
