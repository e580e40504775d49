// Stand-in for the engine's PlayerPrefs: keys kept in a file (PlayerPrefs.txt) in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        private static string s_loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static void EnsureLoaded()
        {
            string file = FilePath;
            if (s_loadedFrom == file) return;
            s_loadedFrom = file;
            s_values.Clear();
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Decode(p[1]), value = Decode(p[2]);
                switch (p[0])
                {
                    case "i": s_values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "f": s_values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
                    default: s_values[key] = value; break;
                }
            }
        }

        internal static void Reset() { s_loadedFrom = null; s_values.Clear(); }

        private static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        private static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

        /// <summary>Writes the keys to the file (every change is written at once as well).</summary>
        public static void Save()
        {
            EnsureLoaded();
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in s_values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Encode(kv.Key)).Append('\t').Append(Encode(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        private static void Set(string key, object value) { EnsureLoaded(); s_values[key] = value; Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { EnsureLoaded(); object v; return s_values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { EnsureLoaded(); object v; return s_values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { EnsureLoaded(); object v; return s_values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }

        public static bool HasKey(string key) { EnsureLoaded(); return s_values.ContainsKey(key); }
        public static void DeleteKey(string key) { EnsureLoaded(); if (s_values.Remove(key)) Save(); }
        public static void DeleteAll() { EnsureLoaded(); s_values.Clear(); Save(); }
    }
}
