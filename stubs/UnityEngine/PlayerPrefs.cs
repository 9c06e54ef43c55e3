// Stand-in for the Unity engine's PlayerPrefs: typed key/values kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;
        static bool s_Dirty;

        internal static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values != null && s_LoadedFrom == path) return s_Values;
                s_Values = new Dictionary<string, object>();
                s_LoadedFrom = path;
                s_Dirty = false;
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        if (p[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) s_Values[key] = i;
                        else if (p[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) s_Values[key] = f;
                        else if (p[0] == "s") s_Values[key] = v;
                    }
                return s_Values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) s_Dirty = true; }
        public static void DeleteAll() { Values.Clear(); s_Dirty = true; }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Values[key] = value;
            s_Dirty = true;
        }

        public static void Save()
        {
            if (!s_Dirty || s_Values == null) return;
            var sb = new StringBuilder();
            foreach (var kv in s_Values)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
            string tmp = s_LoadedFrom + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, s_LoadedFrom, true);
            s_Dirty = false;
        }

        internal static void ClearCache() { s_Values = null; s_LoadedFrom = null; s_Dirty = false; }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
