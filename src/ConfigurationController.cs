/*
 * Decides which config text EnvironmentController uses and keeps a downloaded copy on disk for
 * later launches. getLatestConfigFromCloud first applies the bundled and cached text, so keys can
 * be read before any network reply. If the config names a URL, the fetched text then replaces the
 * cached text. The static helpers read version and kiosk values from whatever config is active.
 * scriptWithName turns a Resources text asset into its non-blank lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

// Loads the config (bundled, cached, or fetched from the URL under the "configURL" key) and the named
// scripts in Resources, and answers the version ("bundleVersion" key) and kiosk ("ispaxdemo") questions.
public class ConfigurationController : MonoBehaviour {

	private const string bundledConfigName = "config";
	private const string cachedConfigFile = "cachedConfig.txt";

	private static ConfigurationController sharedInstance;

	/// <summary>
	/// Reuses a controller already in the scene. Otherwise it creates one on a new object that
	/// survives scene loads, so callers never receive null.
	/// </summary>
	public static ConfigurationController instance {
		get {
			if (sharedInstance == null) {
				sharedInstance = (ConfigurationController)FindObjectOfType(typeof(ConfigurationController));
				if (sharedInstance == null) {
					GameObject holder = new GameObject("ConfigurationController");
					DontDestroyOnLoad(holder);
					sharedInstance = holder.AddComponent<ConfigurationController>();
				}
			}
			return sharedInstance;
		}
	}

	// The kiosk (show-floor demo) build.
	public static bool PaxMode {
		get { return EnvironmentController.boolForKey("ispaxdemo"); }
	}

	private static string bundleVersion() {
		string version = EnvironmentController.stringForKey("bundleVersion");
		// A missing or empty key gives "1.0", so the version helpers below always have at least
		// one part to split.
		return string.IsNullOrEmpty(version) ? "1.0" : version.Trim();
	}

	// The first two parts of the bundle version, e.g. "3.1" for "3.1.4".
	public static string majorVersion() {
		string[] parts = bundleVersion().Split('.');
		// A version without a dot gains ".0": "3" gives "3.0", and "3.1.4" gives "3.1".
		return parts.Length > 1 ? parts[0] + "." + parts[1] : parts[0] + ".0";
	}

	public static string majorReleaseVersion() {
		return majorVersion();
	}

	public static decimal decimalVersion() {
		decimal result;
		// TryParse leaves 0 when parsing fails, so an unparsable version compares below every real
		// one. "3.1" gives 3.1m.
		decimal.TryParse(majorVersion(), NumberStyles.Number, CultureInfo.InvariantCulture, out result);
		return result;
	}

	private static string cachedConfigPath() {
		return Path.Combine(Application.persistentDataPath, cachedConfigFile);
	}

	public static void sandblastCachedConfig() {
		string path = cachedConfigPath();
		if (File.Exists(path)) {
			File.Delete(path);
			MDebug.Log("[CONFIG] cached config deleted");
		}
	}

	private static string textAsset(string name) {
		TextAsset asset = Resources.Load<TextAsset>(name);
		return asset != null ? asset.text : null;
	}

	public void getLatestConfigFromCloud(Action done) {
		string bundled = textAsset(bundledConfigName);
		string path = cachedConfigPath();
		string cached = File.Exists(path) ? File.ReadAllText(path) : null;
		// The local config is applied first, so the configURL lookup below reads the bundled or
		// cached values.
		EnvironmentController.useConfig(bundled, cached);

		string url = EnvironmentController.stringForKey("configURL");
		// Without a URL, done runs synchronously inside this call. Otherwise it runs later, from
		// the coroutine.
		if (string.IsNullOrEmpty(url)) {
			MDebug.Log("[CONFIG] no config URL, using the " + (cached != null ? "cached" : "bundled") + " config");
			if (done != null) done();
			return;
		}
		StartCoroutine(fetchConfig(url, bundled, done));
	}

	private IEnumerator fetchConfig(string url, string bundled, Action done) {
		UnityWebRequest www = UnityWebRequest.Get(url);
		yield return www.SendWebRequest();
		// On any failure, the config applied in getLatestConfigFromCloud stays in force, and done
		// is still called below.
		if (www.isNetworkError || www.isHttpError || www.downloadHandler == null || www.downloadHandler.text == null) {
			MDebug.LogWarning("[CONFIG] cloud config unavailable (" + www.responseCode + " " + www.error + "), keeping the local one");
		} else {
			string text = www.downloadHandler.text;
			// The new text is applied before the disk write, so a failed write still leaves this
			// session on the cloud config.
			EnvironmentController.useConfig(bundled, text);
			try {
				Directory.CreateDirectory(Path.GetDirectoryName(cachedConfigPath()));
				File.WriteAllText(cachedConfigPath(), text);
			} catch (Exception e) {
				MDebug.LogWarning("[CONFIG] could not cache config: " + e.Message);
			}
			MDebug.LogGreen("[CONFIG] cloud config loaded from " + url);
		}
		if (done != null) done();
	}

	// The non-blank lines of the text asset with this name in Resources; empty when there is none.
	public List<string> scriptWithName(string name) {
		List<string> lines = new List<string>();
		string text = textAsset(name);
		if (text == null) {
			MDebug.LogWarning("[CONFIG] no script named " + name);
			return lines;
		}
		// Splitting on '\n' and then trimming '\r' handles both LF and CRLF files. Leading
		// whitespace is kept, and only all-blank lines are dropped.
		foreach (string rawLine in text.Split('\n')) {
			string line = rawLine.TrimEnd('\r');
			if (line.Trim().Length > 0) lines.Add(line);
		}
		return lines;
	}

	// Pilot IDs a mission may fall back to: the "allPilotsAllVersions" list, else every pilot defined.
	public List<string> allPilotsAllVersions {
		get {
			List<string> ids = EnvironmentController.stringListForKey("allPilotsAllVersions");
			// A non-empty configured list always wins. The character list is used only when the
			// key yields nothing and the character controller exists.
			if (ids.Count == 0 && SpecialCharacterController.instance != null) {
				foreach (CharacterMeta meta in SpecialCharacterController.instance.orderedCharacters) {
					ids.Add(meta.characterID);
				}
			}
			return ids;
		}
	}
}
