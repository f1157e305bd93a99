// Stand-in for Android.OS (Mono.Android): Bundle is a real key/value store (strings and other values), and
// Build.VERSION.SdkInt is a fixed API level: 33 (Android 13), or the number in STANDIN_ANDROID_SDK.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34
    }

    public static class Build
    {
        public static string Manufacturer => "Stand-in";
        public static string Model => "Linux";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                get
                {
                    var value = Environment.GetEnvironmentVariable("STANDIN_ANDROID_SDK");
                    return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var level) && level > 0
                        ? (BuildVersionCodes)level
                        : BuildVersionCodes.Tiramisu;
                }
            }

            /// <summary>
            /// The API level as digits, such as "33", where Android gives the release name, such as
            /// "13".
            /// </summary>
            public static string Release => ((int)SdkInt).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A mapping from string keys to values, as Android passes between activities.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle bundle)
        {
            if (bundle != null)
                PutAll(bundle);
        }

        public int Size() => values.Count;
        public bool IsEmpty => values.Count == 0;
        public ICollection<string> KeySet() => values.Keys.ToList();
        public bool ContainsKey(string key) => key != null && values.ContainsKey(key);
        public void Remove(string key) => values.Remove(key);
        public void Clear() => values.Clear();

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle.values)
                values[pair.Key] = pair.Value;
        }

        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutLong(string key, long value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutBundle(string key, Bundle value) => values[key] = value;

        public object Get(string key) => key != null && values.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// Any stored value comes back through ToString, so an int reads as its digits; Android's
        /// getString gives null for a value that is not a string.
        /// </summary>
        public string GetString(string key) => Get(key)?.ToString();

        public string GetString(string key, string defaultValue) => Get(key) is string s ? s : defaultValue;

        public int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;

        public long GetLong(string key, long defaultValue = 0) => Get(key) is long l ? l : defaultValue;

        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool b ? b : defaultValue;

        public Bundle GetBundle(string key) => Get(key) as Bundle;
    }
}
