/*
 * Wraps CloudKeyValueStore behind a lazily created shared instance. bootstrap synchronizes and
 * marks the store booted, reads and writes pass through with lower-cased keys, and each
 * synchronize that counts as an update calls cloudDidUpdateAction and posts
 * CloudStoreDidUpdateNotification.
 */
using System;
using System.Collections.Generic;
using CloudStore;

// The game's cloud-save layer over the platform's cloud key/value store. Keys are lower-cased.
public class PlatformSpecificCloudSave {
    static PlatformSpecificCloudSave sharedInstance = null;
    public static PlatformSpecificCloudSave instance {
        get {
            if (sharedInstance == null) {
                sharedInstance = new PlatformSpecificCloudSave();
            }
            return sharedInstance;
        }
    }

    public Action cloudDidUpdateAction;
    public bool loadedFromCloud { get; set; }
    bool hasBooted = false;

    static string keyFor (string key) {
        return (key ?? string.Empty).ToLowerInvariant();
    }

    public void bootstrap () {
        MDebug.LogBlue("[CLOUD] booting cloud store...");
        CloudKeyValueStore.Synchronize();
        hasBooted = true;
        MDebug.LogBlue("[CLOUD] cloud store has " + CloudKeyValueStore.AllKeys().Count + " keys");
        cloudDidUpdate();
    }

    public bool cloudHasFinishedBooting () {
        return hasBooted;
    }

    public void setString (string key, string value) {
        // A null value removes the key instead of storing it.
        if (value == null) {
            CloudKeyValueStore.Remove(keyFor(key));
            return;
        }
        CloudKeyValueStore.SetString(keyFor(key), value);
    }

    public string stringForKey (string key) {
        return CloudKeyValueStore.GetString(keyFor(key));
    }

    public List<string> cloudKeys () {
        List<string> keys = new List<string>();
        foreach (string key in CloudKeyValueStore.AllKeys()) {
            // Keys are reported lower-cased so they match what stringForKey and setString use.
            keys.Add(keyFor(key));
        }
        return keys;
    }

    public void forceRefresh () {
        CloudKeyValueStore.Synchronize();
        cloudDidUpdate();
    }

    public void removeAllCloudKeys () {
        foreach (string key in CloudKeyValueStore.AllKeys()) {
            // Raw keys are used here, since those are what the store holds.
            CloudKeyValueStore.Remove(key);
        }
    }

    public void clearCloud () {
        MDebug.LogRed("[CLOUD] clearing all cloud keys");
        removeAllCloudKeys();
        // No update is announced after clearing.
        CloudKeyValueStore.Synchronize();
    }

    public void saveToCloud () {
        if (EconomyController.instance != null) {
            EconomyController.save();
        }
        // The update is announced only when the synchronize returns true and bootstrap has already
        // run.
        if (CloudKeyValueStore.Synchronize() && hasBooted) {
            cloudDidUpdate();
        }
    }

    void cloudDidUpdate () {
        // The action runs before the notification is posted.
        if (cloudDidUpdateAction != null) {
            cloudDidUpdateAction();
        }
        NotificationServer.instance.postNotification("CloudStoreDidUpdateNotification");
    }
}
