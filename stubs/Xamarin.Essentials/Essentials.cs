// Stand-in for the two Xamarin.Essentials classes that need a phone (the served package throws for
// them on net10.0): Preferences, kept in a JSON file in the app's documents folder, and DeviceDisplay.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Lock = new object();

        /// <summary>
        /// A per-user folder on a desktop, so every program using this stub shares one file, while
        /// Xamarin.Essentials keeps each app's store apart.
        /// </summary>
        private static string FilePath
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "preferences.json");

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;
        public static bool Get(string key, bool defaultValue) => Read(key) is string v ? bool.Parse(v) : defaultValue;
        public static int Get(string key, int defaultValue) => Read(key) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static DateTime Get(string key, DateTime defaultValue)
            => Read(key) is string v ? DateTime.FromBinary(long.Parse(v, CultureInfo.InvariantCulture)) : defaultValue;

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value.ToString());
        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        private static Dictionary<string, string> Load()
            => File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();

        private static string Read(string key)
        {
            lock (Lock) return Load().TryGetValue(key, out var value) ? value : null;
        }

        private static void Write(string key, string value)
        {
            lock (Lock)
            {
                var values = Load();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// This only holds the value here, while in Xamarin.Essentials setting it keeps the display
        /// from sleeping.
        /// </summary>
        public static bool KeepScreenOn { get; set; }
    }
}
