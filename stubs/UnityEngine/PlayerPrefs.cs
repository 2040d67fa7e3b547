// Stand-in for the Unity engine's PlayerPrefs (not the engine): kept in PlayerPrefs.json in the folder named by the
// environment variable GAME_DATA_DIR (default: "Game" under the user's local application data), loaded lazily and
// written on Save() and on every change, so saves survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public static class PlayerPrefs {
        static readonly object gate = new object();
        static Dictionary<string, string> values;   // "i:5", "f:1.5", "s:text"

        internal static string DataDirectory {
            get {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                }
                return dir;
            }
        }
        static string FilePath { get { return Path.Combine(DataDirectory, "PlayerPrefs.json"); } }

        internal static void ResetCache() { lock (gate) values = null; }

        static Dictionary<string, string> Values {
            get {
                if (values == null) {
                    values = new Dictionary<string, string>();
                    try {
                        if (File.Exists(FilePath)) {
                            values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? values;
                        }
                    } catch (Exception e) {
                        Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
                    }
                }
                return values;
            }
        }

        static void Set(string key, string value) {
            // Each SetInt, SetFloat or SetString writes the whole file at once here, as DeleteKey
            // does, whereas Unity keeps changes in memory until Save is called or the application
            // quits.
            lock (gate) { Values[key] = value; Write(); }
        }
        static string Get(string key, char kind) {
            string v;
            lock (gate) if (Values.TryGetValue(key, out v) && v.Length >= 2 && v[0] == kind) return v.Substring(2);
            return null;
        }

        static void Write() {
            try {
                Directory.CreateDirectory(DataDirectory);
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(values));
                File.Move(tmp, FilePath, true);
            } catch (Exception e) {
                Debug.LogError("PlayerPrefs: could not write " + FilePath + ": " + e.Message);
            }
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + (value ?? "")); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) {
            string v = Get(key, 'i');
            return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) {
            string v = Get(key, 'f');
            return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) if (Values.Remove(key)) Write(); }
        public static void Save() { lock (gate) { if (values != null) Write(); } }
    }
}
