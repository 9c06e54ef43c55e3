using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Ellavex;

// The game's key/value settings. Keys match regardless of case. Values come from the config text
// (bundled in Resources/config, replaced by the cached or cloud copy) and, above them, from the build
// flags and values set while running.
public static class EnvironmentController {

	private static Dictionary<string, string> configValues;
	private static readonly Dictionary<string, string> setValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

	private static void ensureLoaded() {
		if (configValues != null) return;
		TextAsset bundled = Resources.Load<TextAsset>("config");
		configValues = parseConfig(bundled != null ? bundled.text : null);
		foreach (string flag in BuildTimeConfig.flags.Keys) {
			string arg = BuildTimeConfig.flags[flag];
			if (flag.Length > 1 && !string.IsNullOrEmpty(arg)) {
				setValues[flag.Substring(1)] = arg;
			}
		}
	}

	// One "key = value" a line; blank lines and lines starting with # or // are skipped.
	internal static Dictionary<string, string> parseConfig(string text) {
		Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		if (text == null) return values;
		foreach (string rawLine in text.Split('\n')) {
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//")) continue;
			int split = line.IndexOf('=');
			if (split <= 0) {
				MDebug.LogWarning("[CONFIG] skipped line without '=': " + line);
				continue;
			}
			values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
		}
		return values;
	}

	// Replaces the config layer with the bundled text overlaid by another copy (cached or cloud).
	internal static void useConfig(string bundledText, string overlayText) {
		ensureLoaded();
		Dictionary<string, string> values = parseConfig(bundledText);
		foreach (KeyValuePair<string, string> pair in parseConfig(overlayText)) {
			values[pair.Key] = pair.Value;
		}
		configValues = values;
	}

	// Forgets everything, so the next read loads the bundled config and the build flags again.
	public static void reset() {
		configValues = null;
		setValues.Clear();
	}

	public static void addEnvironmentValueForKey(string value, string key) {
		ensureLoaded();
		setValues[key] = value;
	}

	public static string stringForKey(string key) {
		ensureLoaded();
		if (key == null) return null;
		string value;
		if (setValues.TryGetValue(key, out value)) return value;
		if (configValues.TryGetValue(key, out value)) return value;
		return null;
	}

	public static object objectForLowercaseKey(string key) {
		return key == null ? null : stringForKey(key.ToLower());
	}

	public static bool boolForKey(string key) {
		return stringForKey(key).parseBool();
	}

	public static int intForKey(string key) {
		string value = stringForKey(key);
		int result;
		if (value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
			return result;
		}
		return (int)floatForKey(key);
	}

	public static float floatForKey(string key) {
		string value = stringForKey(key);
		float result;
		if (value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) {
			return result;
		}
		return 0f;
	}

	// A comma-separated value; a missing key gives an empty list.
	public static List<string> stringListForKey(string key) {
		List<string> list = new List<string>();
		string value = stringForKey(key);
		if (value == null) return list;
		foreach (string part in value.Split(',')) {
			if (part.Trim().Length > 0) list.Add(part.Trim());
		}
		return list;
	}

	public static bool isPCversion() {
		return boolForKey("isPCversion");
	}

	public static EnvironmentMarketplace marketplace() {
		EnvironmentMarketplace result;
		string value = stringForKey("marketplace");
		if (value != null && Enum.TryParse(value.Trim(), true, out result) && Enum.IsDefined(typeof(EnvironmentMarketplace), result)) {
			return result;
		}
#if UNITY_ANDROID
		return EnvironmentMarketplace.googlePlay;
#else
		return EnvironmentMarketplace.unknown;
#endif
	}

	// At least 10 MB free where the game saves its files.
	public static bool FreeSpaceAvailable() {
		try {
			return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace > 10L * 1024 * 1024;
		} catch (Exception e) {
			MDebug.LogWarning("[CONFIG] free space unknown: " + e.Message);
			return true;
		}
	}
}
