// Stands in for the platform's cloud key-value store (iCloud / cloud save): keeps the values in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace CloudStore
{
    public static class CloudKeyValueStore
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string loadedPath;

        static string FilePath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "cloudstore.json"); }
        }

        static Dictionary<string, string> ReadFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
            }
            catch (IOException) { }
            catch (JsonException) { }
            return new Dictionary<string, string>();
        }

        static void EnsureLoaded()
        {
            if (loadedPath != FilePath) Synchronize();
        }

        static void WriteFile()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
            loadedPath = path;
        }

        // Reads the store back (another device may have written it); true when the values changed.
        public static bool Synchronize()
        {
            string path = FilePath;
            var read = ReadFile(path);
            bool changed = read.Count != values.Count;
            if (!changed)
                foreach (var pair in read)
                {
                    string mine;
                    if (!values.TryGetValue(pair.Key, out mine) || mine != pair.Value) { changed = true; break; }
                }
            values = read;
            loadedPath = path;
            return changed;
        }

        public static string GetString(string key)
        {
            EnsureLoaded();
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public static void SetString(string key, string value)
        {
            EnsureLoaded();
            string old;
            if (values.TryGetValue(key, out old) && old == value) return;
            values[key] = value;
            WriteFile();
        }

        public static void Remove(string key)
        {
            EnsureLoaded();
            if (values.Remove(key)) WriteFile();
        }

        public static List<string> AllKeys()
        {
            EnsureLoaded();
            return new List<string>(values.Keys);
        }
    }
}
