/*
 * Resolves device detail levels: a lazily found or created singleton holds the explosion quality,
 * which is read once from the saved PlayerPrefs integer on first access unless the setter ran
 * first. It also maps numbers or words to a DeviceQualityLevel, and tells whether the screen is
 * tall enough to count as a notched phone.
 */
using UnityEngine;

// Device detail levels: explosion quality (saved choice in PlayerPrefs "ExplosionQuality") and the notched-screen check.
public class LODController : MonoBehaviour {
    public enum DeviceQualityLevel {
        Off,
        Low,
        Medium,
        High
    }

    static LODController sharedInstance = null;
    /// <summary>
    /// Looks up a scene instance on first use. If there is none, it creates one on a GameObject
    /// kept across scene loads, so later loads keep that same component.
    /// </summary>
    public static LODController instance {
        get {
            if (sharedInstance == null) {
                sharedInstance = FindObjectOfType<LODController>();
                if (sharedInstance == null) {
                    MDebug.LogWarning("No LODController in the scene; creating one.");
                    GameObject holder = new GameObject("LODController");
                    DontDestroyOnLoad(holder);
                    sharedInstance = holder.AddComponent<LODController>();
                }
            }
            return sharedInstance;
        }
    }

    public bool forceIPhoneX = false;
    bool qualityLoaded = false;
    DeviceQualityLevel explosionQuality = DeviceQualityLevel.High;

    /// <summary>
    /// Loads lazily: the first get reads the pref (default 2, which maps to High). A set before any
    /// get marks the value loaded, so the saved value is then never read. Setting never writes
    /// PlayerPrefs.
    /// </summary>
    public DeviceQualityLevel ExplosionQuality {
        get {
            if (!qualityLoaded) {
                qualityLoaded = true;
                explosionQuality = levelForPref(PlayerPrefs.GetInt("ExplosionQuality", 2));
            }
            return explosionQuality;
        }
        set {
            qualityLoaded = true;
            explosionQuality = value;
        }
    }

    /// <summary>
    /// Saved numbers do not follow enum order: 0 is Low, 1 is Medium and 3 is Off. Every other
    /// value, including the default 2 and negatives, gives High.
    /// </summary>
    static DeviceQualityLevel levelForPref (int pref) {
        switch (pref) {
        case 0: return DeviceQualityLevel.Low;
        case 1: return DeviceQualityLevel.Medium;
        case 3: return DeviceQualityLevel.Off;
        }
        return DeviceQualityLevel.High;
    }

    /// <summary>
    /// Numbers go through the same pref mapping, so "3" gives Off. Words are trimmed and
    /// case-insensitive, so " Med " gives Medium. Null, empty or unknown text gives High, and
    /// unknown text also logs a warning.
    /// </summary>
    public DeviceQualityLevel getLODFromString (string level) {
        if (string.IsNullOrEmpty(level)) {
            return DeviceQualityLevel.High;
        }
        int asNumber;
        if (int.TryParse(level.Trim(), out asNumber)) {
            return levelForPref(asNumber);
        }
        switch (level.Trim().ToLowerInvariant()) {
        case "off":
        case "none":
            return DeviceQualityLevel.Off;
        case "low":
            return DeviceQualityLevel.Low;
        case "medium":
        case "med":
            return DeviceQualityLevel.Medium;
        case "high":
            return DeviceQualityLevel.High;
        }
        MDebug.LogWarning("[LOD] unknown level '" + level + "', using High");
        return DeviceQualityLevel.High;
    }

    public bool IsIPhoneX () {
        if (forceIPhoneX) {
            return true;
        }
        // Off iOS, or before the screen has a size, the check is false unless forced.
        if (Application.platform != RuntimePlatform.IPhonePlayer || Screen.width <= 0 || Screen.height <= 0) {
            return false;
        }
        // Divides the long side by the short side, so orientation doesn't matter. 2436x1125 gives
        // about 2.17 and counts; 1920x1080 gives about 1.78 and doesn't.
        float aspect = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
        return aspect > 2.1f;
    }
}
