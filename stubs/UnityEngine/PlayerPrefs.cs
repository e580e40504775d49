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
                if (p[0] == "i") s_values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else s_values[key] = value;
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
                string type = kv.Value is int ? "i" : "s";
                string value = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Encode(kv.Key)).Append('\t').Append(Encode(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        private static void Set(string key, object value) { EnsureLoaded(); s_values[key] = value; Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue) { EnsureLoaded(); object v; return s_values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { EnsureLoaded(); object v; return s_values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
    }
}
