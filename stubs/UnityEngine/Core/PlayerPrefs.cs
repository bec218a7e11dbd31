// Stand-in for UnityEngine.PlayerPrefs: kept in <persistentDataPath>/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s = new Store();
        static readonly object s_Lock = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            lock (s_Lock)
                s = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
        }

        /// <summary>
        /// Unlike Unity, which keeps prefs in the registry or a platform preferences file, this
        /// writes them as JSON under persistentDataPath and skips the write when that path is
        /// empty.
        /// </summary>
        public static void Save()
        {
            lock (s_Lock)
                if (Application.persistentDataPath != "")
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Remove(string key) { s.ints.Remove(key); s.strings.Remove(key); }

        public static void SetInt(string key, int value) { lock (s_Lock) { Remove(key); s.ints[key] = value; } }
        public static void SetString(string key, string value) { lock (s_Lock) { Remove(key); s.strings[key] = value ?? ""; } }

        public static int GetInt(string key, int defaultValue = 0) { lock (s_Lock) return s.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (s_Lock) return s.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        public static bool HasKey(string key) { lock (s_Lock) return s.ints.ContainsKey(key) || s.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) Remove(key); }
    }
}
