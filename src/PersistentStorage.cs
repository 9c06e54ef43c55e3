/*
 * Holds the save as an in-memory dictionary of lower-cased keys to strings, loaded once in the
 * constructor from a JSON file whose state object holds the pairs. Typed getters and setters
 * convert numbers with the invariant culture. Nothing reaches disk until save or saveToFile writes
 * the whole dictionary back, with keys sorted and a version number beside them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

// File-backed key/value save. Keys are case-insensitive and kept lower-cased; values are strings.
public class PersistentStorage {
    const int saveVersion = 2;
    readonly string path;
    readonly Dictionary<string, string> values = new Dictionary<string, string>();

    public PersistentStorage (string path) {
        this.path = path;
        load();
    }

    /// <summary>
    /// A null key becomes the empty key, and every lookup and write goes through here, so
    /// differences in case never split a key.
    /// </summary>
    static string keyFor (string key) {
        return (key ?? string.Empty).ToLowerInvariant();
    }

    void load () {
        // A missing file leaves the store empty, which is the first-run case.
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
            MDebug.Log("[STORAGE] no save at " + path);
            return;
        }
        try {
            Dictionary<string, object> saved = GenericsJSONParser.JsonDecode(File.ReadAllText(path)) as Dictionary<string, object>;
            // Anything that is not an object containing a state object is treated as unreadable
            // and loads nothing.
            Dictionary<string, object> state = saved != null && saved.ContainsKey("state") ? saved["state"] as Dictionary<string, object> : null;
            if (state == null) {
                MDebug.LogError("[STORAGE] unreadable save at " + path);
                return;
            }
            foreach (KeyValuePair<string, object> pair in state) {
                // Null values are skipped, and keys that differ only in case collapse into one,
                // with the later one winning.
                if (pair.Value != null) {
                    // Non-string values such as numbers are stored as their invariant-culture
                    // text.
                    values[keyFor(pair.Key)] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
            }
            MDebug.Log("[STORAGE] loaded " + values.Count + " keys from " + path);
        } catch (Exception e) {
            MDebug.LogError("[STORAGE] could not read " + path + ": " + e.Message);
        }
    }

    public List<string> allKeys () {
        // Returns a copy, so callers can change the storage while walking it.
        return new List<string>(values.Keys);
    }

    public void removeKey (string key) {
        values.Remove(keyFor(key));
    }

    public void save () {
        saveToFile(path);
    }

    public void saveToFile (string filePath) {
        if (string.IsNullOrEmpty(filePath)) {
            return;
        }
        try {
            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(folder);
            // Writing to a .tmp file and then moving it over the target replaces the save only
            // once the full text has been written.
            string temp = filePath + ".tmp";
            File.WriteAllText(temp, exportSaveToDiskVersion2());
            File.Move(temp, filePath, true);
        } catch (Exception e) {
            MDebug.LogError("[STORAGE] could not write " + filePath + ": " + e.Message);
        }
    }

    public string exportSaveToDiskVersion2 () {
        // Ordinal sorting gives the same file text for the same contents.
        SortedDictionary<string, object> state = new SortedDictionary<string, object>(StringComparer.Ordinal);
        foreach (KeyValuePair<string, string> pair in values) {
            state[pair.Key] = pair.Value;
        }
        Dictionary<string, object> saved = new Dictionary<string, object>();
        saved["version"] = saveVersion;
        saved["state"] = state;
        return GenericsJSONParser.JsonEncode(saved);
    }

    public string stateToString () {
        List<string> keys = allKeys();
        keys.Sort(StringComparer.Ordinal);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < keys.Count; i++) {
            sb.Append(keys[i]).Append(" = ").Append(values[keys[i]]).Append('\n');
        }
        return sb.ToString();
    }

    public string stringForKey (string key, string def = null) {
        string value;
        return values.TryGetValue(keyFor(key), out value) ? value : def;
    }

    public int intForKey (string key, int def = 0) {
        string value = stringForKey(key);
        int result;
        if (value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
            return result;
        }
        float asFloat;
        // A value saved as a float is truncated toward zero, so "3.7" gives 3 and "-2.5" gives -2;
        // a missing or unparseable value gives def.
        if (value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out asFloat)) {
            return (int)asFloat;
        }
        return def;
    }

    public float floatForKey (string key, float def = 0f) {
        string value = stringForKey(key);
        float result;
        if (value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) {
            return result;
        }
        return def;
    }

    public void setString (string key, string value) {
        // Setting null deletes the key, so stringForKey then returns the caller's default.
        if (value == null) {
            removeKey(key);
            return;
        }
        values[keyFor(key)] = value;
    }

    public void setInt (string key, int value) {
        values[keyFor(key)] = value.ToString(CultureInfo.InvariantCulture);
    }

    public void setFloat (string key, float value) {
        // The round-trip format R lets floatForKey read back the same float.
        values[keyFor(key)] = value.ToString("R", CultureInfo.InvariantCulture);
    }
}
