/*
 * Fetches a per-platform JSON list of games, keeps it in PlayerPrefs for cacheDuration seconds,
 * and makes sure each game's five images sit in the moregames document folder. It then fills
 * entityList and calls the caller's Action<bool>. Init stores the host, the platform and a
 * MonoBehaviour for coroutines, then calls load, which reuses fresh cached JSON or starts
 * GetNewData. Parsing starts one discoverOrDownloadFile per image, all feeding a shared counter,
 * and the last count builds the list. localFileState tracks each image by its JSON name, while on
 * disk only the part after the last slash is used.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Ellavex;

[Serializable]
public class MoreGamesWorker {
	private bool verboseDebugLogging = false;
	/// <summary>
	/// Holds the Unix-second time after which the cached JSON counts as stale.
	/// </summary>
	private string playerPrefSuccessCacheTimerKey = "mgsctkey";
	/// <summary>
	/// Holds the JSON from the last successful download that parsed and started loading.
	/// </summary>
	private string playerPrefSuccessCacheValueKey = "mgscvkey";
	/// <summary>
	/// Set by load before GetNewData starts and cleared when GetNewData ends; DownloadImage also
	/// clears it.
	/// </summary>
	private bool currentlyDownloading = false;
	/// <summary>
	/// A Time.time value; load refuses to run until the clock passes it.
	/// </summary>
	private float failedDownloadTimer = 0f;
	private float defaultFailedDownloadCooldown = 4f;
	/// <summary>
	/// Backoff after failed list downloads. It starts at 4 seconds and doubles per failure up to
	/// 256 (4, 8, 16 and so on), and a successful download resets it.
	/// </summary>
	private float failedDownloadCooldown;
	/// <summary>
	/// Added to the current timestamp when a download succeeds, and also the ceiling used by
	/// clampSuccessCooldownToCacheDuration.
	/// </summary>
	private int cacheDuration = 43200; //12 hours;
	private string host;
	private string platform;

	/// <summary>
	/// Rebuilt once every image callback has arrived, and set to null when parsing fails or the
	/// server lists no games.
	/// </summary>
	public List<GameEntity> entityList;

	/// <summary>
	/// Runs the coroutines, since this class is not a MonoBehaviour.
	/// </summary>
	private MonoBehaviour coroutineObject;
	/// <summary>
	/// Keyed by the image name as given in the JSON, path included, and emptied by Init.
	/// </summary>
	private Dictionary<string,FileState> localFileState;
	/// <summary>
	/// Taken from the entry whose appID equals this application's identifier.
	/// </summary>
	public Sprite moreGamesIcon;
	private enum FileState{ Missing = 0, Downloading = 1, OnDisk = 2 }

	/// <summary>
	/// Must run before load, which refuses when host, platform or coroutineObject is missing. The
	/// platform is lower-cased because it forms the JSON file name in the request URL.
	/// </summary>
	public void Init(string host,string platform, MonoBehaviour coroutineObject, Action<bool> finishedLoaded) {
		this.host = host;
		this.platform = platform.ToLower();
		this.coroutineObject = coroutineObject;
		this.localFileState = new Dictionary<string, FileState>();
		failedDownloadCooldown = defaultFailedDownloadCooldown;
		// Runs before load so that an expiry too far ahead is corrected before freshness is
		// checked.
		clampSuccessCooldownToCacheDuration();
		load(finishedLoaded);
	}

	/// <summary>
	/// The checks run in order: a download in progress, the failure cooldown, a fresh cache, then
	/// missing setup. Each early exit reports false to the callback when there is one. A fresh but
	/// empty cache falls through to a network request, and ignoreCache on MoreGamesInterface skips
	/// the cache.
	/// </summary>
	public void load(Action<bool> finishedLoaded) {
		if (currentlyDownloading) {
			MDebug.Log("[MoreGamesWorker] Tried to refresh while already downloading. Give it some time!");
			if (finishedLoaded != null) {
				finishedLoaded(false);
			} else {
				MDebug.Log("[MoreGamesWorker] Init or Refresh was used with a null callback.");
			}
			return;
		}
		// Example: a failure at Time.time 10 with a 4 second cooldown blocks calls until 14.
		if (failedDownloadTimer > Time.time) {
			MDebug.Log("[MoreGamesWorker] On fail cooldown.");
			if (finishedLoaded != null) {
				finishedLoaded(false);
			} else {
				MDebug.Log("[MoreGamesWorker] Init or Refresh was used with a null callback.");
			}
			return;
		}
		if (getSuccessCooldown() > 0 && !MoreGamesInterface.instance.ignoreCache) {
			MDebug.Log("[MoreGamesWorker] Returning cached version as it is still fresh enough.");
			string JSONString = PlayerPrefs.GetString(playerPrefSuccessCacheValueKey,string.Empty);
			if (JSONString != string.Empty) {
				// No request is made here, and the expiry is left unchanged.
				setEntityListFromJSONString(JSONString,finishedLoaded);
				return;
			}
		}
		if (hostPlatformOrCoroutineObjectAreNull()) {
			MDebug.LogError("[MoreGamesWorker] Host, platform or coroutineObject are null. Please call init before using Refresh.");
			if (finishedLoaded != null) {
				finishedLoaded(false);
			} else {
				MDebug.Log("[MoreGamesWorker] Init or Refresh was used with a null callback.");
			}
			return;
		}
		// Set before the coroutine starts, so a second load in the same frame is refused.
		currentlyDownloading = true;
		coroutineObject.StartCoroutine(GetNewData(finishedLoaded));
	}

	/// <summary>
	/// Returns a sprite only for images this worker has marked OnDisk. It returns null for an empty
	/// name, for any other state, or when the texture cannot be read. It loads through a file URI
	/// and polls isDone on the calling thread for up to 5 seconds of real time before reading the
	/// texture.
	/// </summary>
	public Sprite getSprite(string fileName) {
		if (string.IsNullOrEmpty(fileName)) {
			return null;
		}
		string fileUri;
		int index = fileName.LastIndexOf('/'); //Since the names saved are different
		// With no slash the whole name is used; for a name like icons/a.png only a.png is looked
		// up.
		if (index == -1) {
			fileUri = "file://" + Path.Combine(SystemHelper.documentFilePath("moregames"),fileName);
		} else {
			fileUri = "file://" + Path.Combine(SystemHelper.documentFilePath("moregames"),fileName.Substring(index+1));
		}
		
		if (localFileState.ContainsKey(fileName) && localFileState[fileName] == FileState.OnDisk) {
			WWW www = new WWW(fileUri);
			float timer = Time.realtimeSinceStartup + 5f;
			if (verboseDebugLogging) {
				MDebug.Log(fileUri);
			}

			while (!www.isDone && timer > Time.realtimeSinceStartup){}

			if (verboseDebugLogging) {
				MDebug.Log("www.isDone: " + www.isDone);
			}
			Texture2D t = www.texture;
			if (t == null) {
				Debug.LogError("[MoreGamesWorker] Failed to load " + fileName + " from disk.");
				return null;
			}
			if (verboseDebugLogging) {
				MDebug.Log("Texture2D: " + t.width + " " + t.height);
			}
			// Uses the full texture with the pivot at its centre.
			Sprite theSprite = Sprite.Create(t,new Rect(0,0,t.width,t.height),new Vector2(0.5f,0.5f));
			return theSprite;
		} else {
			if (verboseDebugLogging) {
				if (localFileState.ContainsKey(fileName)) {
					MDebug.Log("[MoreGamesWorker] getSprite " + fileName + " invalid state: " + localFileState[fileName]);
				} else {
					MDebug.Log("[MoreGamesWorker] getSprite " + fileName + " Key not found");
				}
			}
		}
		return null;
	}

	private bool hostPlatformOrCoroutineObjectAreNull() {
		return host == null || platform == null || coroutineObject == null;
	}

	/// <summary>
	/// Fetches host/img/ plus the image name and saves the data under its trailing name. On an
	/// error the state returns to Missing, so a later parse tries again. loadedCounter is called in
	/// both cases, so the count in setEntityListFromJSONString still reaches its target.
	/// </summary>
	private IEnumerator DownloadImage(string fileName, Action loadedCounter)
	{
		UnityWebRequest www = UnityWebRequest.Get(host + "/img/" + fileName);
		if (verboseDebugLogging) {
			MDebug.Log("[MoreGamesWorker] Requesting " + host + "/img/" + fileName);
		}
		yield return www.SendWebRequest();
		
		if (www.isNetworkError || www.isHttpError) {
			MDebug.LogError("[MoreGamesWorker] " + www.error + " " + host + "/img/" + fileName);
			localFileState[fileName] = FileState.Missing;
		}
		else {
			string saveFolder = SystemHelper.documentFilePath("moregames");
			if (verboseDebugLogging) {
				MDebug.Log("saveFolder: " + saveFolder);
			}
			string fullSavePath;
			int index = fileName.LastIndexOf('/'); //Since the names saved are different
			if (index == -1) {
				fullSavePath = Path.Combine(saveFolder,fileName);
			} else {
				fullSavePath = Path.Combine(saveFolder,fileName.Substring(index+1));
			}

			if (verboseDebugLogging) {
				MDebug.Log("fullSavePath: " + fullSavePath);
			}
			if (!Directory.Exists(saveFolder)) {
				Directory.CreateDirectory(saveFolder);
			}
			SystemHelper.writeBytesToFile(fullSavePath,www.downloadHandler.data,false);
			localFileState[fileName] = FileState.OnDisk;
			MDebug.Log("[MoreGamesWorker] Downloaded and saved " + fileName + " to " + fullSavePath);
		}
		currentlyDownloading = false;
		loadedCounter();
	}
	
	/// <summary>
	/// Requests the platform JSON. On failure it sets the cooldown from the current backoff,
	/// doubles the backoff and falls back to the cached JSON if there is one. On success the new
	/// JSON is stored with a fresh expiry only when parsing returns true.
	/// </summary>
	private IEnumerator GetNewData(Action<bool> finishedLoaded){
		UnityWebRequest www = UnityWebRequest.Get(host + "/" + platform + ".json");
		if (verboseDebugLogging) {
			MDebug.Log("[MoreGamesWorker] Requesting " + host + "/" + platform + ".json");
		}
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError) {
			MDebug.Log("[MoreGamesWorker] Error requesting " + host + "/" + platform + ".json");
			MDebug.LogError("[MoreGamesWorker] " + www.responseCode + " " + www.error + " isNetworkError: " + www.isNetworkError + " isHttpError: " + www.isHttpError);
			// The timer uses the value from before doubling, so three failures in a row wait 4, 8
			// and 16 seconds.
			failedDownloadTimer = Time.time + failedDownloadCooldown;
			failedDownloadCooldown = Mathf.Min(failedDownloadCooldown * 2,256);
			string JSONToCache = PlayerPrefs.GetString(playerPrefSuccessCacheValueKey,string.Empty);
			if (JSONToCache != string.Empty) {
				setEntityListFromJSONString(JSONToCache,finishedLoaded);
			} else if (finishedLoaded != null) {
				finishedLoaded(false);
			} else {
				MDebug.Log("[MoreGamesWorker] Init or Refresh was used with a null callback.");
			}
		} else if (setEntityListFromJSONString(www.downloadHandler.text,finishedLoaded)) {
			// This also resets the backoff to its default.
			setSuccessCooldown(www.downloadHandler.text);
			MDebug.Log("[MoreGamesWorker] Downloaded new JSON.");
		}
		currentlyDownloading = false;
	}

	/// <summary>
	/// Each call is answered by one call of loadedCounter. It comes at once for an empty name, a
	/// file already on disk or a state other than Missing, and otherwise from DownloadImage when
	/// the request ends.
	/// </summary>
	private void discoverOrDownloadFile(string fileName, Action loadedCounter) {
		if (string.IsNullOrEmpty(fileName)) {
			if (verboseDebugLogging) {
				MDebug.Log("Skipping empty string.");
			}
			loadedCounter();
			return;
		}
		if (!localFileState.ContainsKey(fileName)) {
			localFileState.Add(fileName,FileState.Missing);
		}
		if (localFileState[fileName] == FileState.Missing) {
			string saveFolder = SystemHelper.documentFilePath("moregames");
			string fullSavePath;
			int index = fileName.LastIndexOf('/'); //Since the names saved are different
			if (index == -1) {
				fullSavePath = Path.Combine(saveFolder,fileName);
			} else {
				fullSavePath = Path.Combine(saveFolder,fileName.Substring(index+1));
			}
			// A file left from an earlier session counts as present without a request.
			if (File.Exists(fullSavePath)) {
				if (verboseDebugLogging) {
					MDebug.Log("[MoreGamesWorker] Found file on disk: " + fileName);
				}
				localFileState[fileName] = FileState.OnDisk;
				loadedCounter();
			} else {
				if (verboseDebugLogging) {
					MDebug.Log("[MoreGamesWorker] Download: " + fileName);
				}
				localFileState[fileName] = FileState.Downloading;
				coroutineObject.StartCoroutine(DownloadImage(fileName,loadedCounter));
			}
		} else {
			// Downloading also counts at once; the pending download's callback belongs to the call
			// that started it.
			loadedCounter();
		}
	}

	private bool ImageDoesNotExistOrIsOnDisk(string fileName) {
		// An empty name counts as satisfied, so an entity may leave any of its image fields blank.
		return string.IsNullOrEmpty(fileName) || (localFileState.ContainsKey(fileName) && localFileState[fileName] == FileState.OnDisk);
	}

	/// <summary>
	/// One image that failed to download keeps the whole entity out of entityList.
	/// </summary>
	private bool AllImagesAreOnDisk(GameEntityRaw ad) {
		return ImageDoesNotExistOrIsOnDisk(ad.logo) &&
		  ImageDoesNotExistOrIsOnDisk(ad.banner) &&
		  ImageDoesNotExistOrIsOnDisk(ad.bgImg) &&
		  ImageDoesNotExistOrIsOnDisk(ad.mgButton) &&
		  ImageDoesNotExistOrIsOnDisk(ad.ctaImg);
	}

	/// <summary>
	/// Returns true once the image checks have started, which can be before the callback runs. It
	/// returns false, with entityList null and the callback given false, for an empty list or a
	/// parse error.
	/// </summary>
	private bool setEntityListFromJSONString(string JSONString,Action<bool> finishedLoaded) {
		try {
			List<GameEntityRaw> entityListRaw = MoreGamesJSONParser.CreateFromJSON(JSONString).games;
			// Matches the five discoverOrDownloadFile calls per entity below; with 3 games the
			// list is built on the 15th callback.
			int spritesToLoadPerEntity = 5;
			int loadedCount = 0;
			// If every file is already on disk, the counter reaches its target inside the loop
			// below, before this method returns.
			Action loadedSpriteCounter = ()=>{
				loadedCount++;
				if (loadedCount == entityListRaw.Count * spritesToLoadPerEntity) {
					entityList = new List<GameEntity>();
					for (int i = 0; i < entityListRaw.Count; i++) {
						if (AllImagesAreOnDisk(entityListRaw[i])) {
							// This app's own entry supplies the icon and is never listed; hidden
							// entries are skipped.
							if (entityListRaw[i].appID == Application.identifier) {
								moreGamesIcon = getSprite(entityListRaw[i].mgButton);
							} else if (!entityListRaw[i].hide){
								entityList.Add(new GameEntity(entityListRaw[i]));
							}
						}
					}
					if (finishedLoaded != null) {
						// A list holding only this app or hidden games reports false.
						if (entityList.Count > 0) {
							finishedLoaded(true);
						} else {
							finishedLoaded(false);
						}
					} else {
						MDebug.Log("[MoreGamesWorker] Init or Refresh was used with a null callback.");
					}
				}
			};
			// With zero entities no counter call would ever happen, so the callback is answered
			// here instead.
			if (entityListRaw.Count == 0) {
				MDebug.Log("[MoreGamesWorker] Server responded with 0 entities: " + JSONString);
				entityList = null;
				if (finishedLoaded != null) {
					finishedLoaded(false);
				} else {
					MDebug.Log("[MoreGamesWorker] Init or Refresh was used with a null callback.");
				}
				return false;
			}
			for (int i = 0; i < entityListRaw.Count; i++) {
				discoverOrDownloadFile(entityListRaw[i].logo,loadedSpriteCounter);
				discoverOrDownloadFile(entityListRaw[i].banner,loadedSpriteCounter);
				discoverOrDownloadFile(entityListRaw[i].bgImg,loadedSpriteCounter);
				discoverOrDownloadFile(entityListRaw[i].mgButton,loadedSpriteCounter);
				discoverOrDownloadFile(entityListRaw[i].ctaImg,loadedSpriteCounter);
			}
		} catch (Exception e) {
			MDebug.LogError("[MoreGamesWorker] Exception thrown while parsing JSON.\n" + e.Message);
			MDebug.Log(e);
			MDebug.Log("[MoreGamesWorker] Failed to parse JSON: " + JSONString);
			entityList = null;
			if (finishedLoaded != null) {
				finishedLoaded(false);
			} else {
				MDebug.Log("[MoreGamesWorker] Init or Refresh was used with a null callback.");
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// If the stored expiry lies more than cacheDuration ahead, for example after the device clock
	/// moved back, it is reset to now plus cacheDuration.
	/// </summary>
	private void clampSuccessCooldownToCacheDuration() {
		if (getSuccessCooldown() > cacheDuration) {
			MDebug.Log("[MoreGamesWorker] Time change detected, clamped success cooldown to " + (cacheDuration/60/60) + " hours.");
			PlayerPrefs.SetInt(playerPrefSuccessCacheTimerKey,getOfflineTimestamp() + cacheDuration);
		}
	}

	private int getSuccessCooldown() {
		// Seconds until the cache expires: positive while fresh, zero or negative once stale, and
		// far below zero when no expiry was ever saved.
		return PlayerPrefs.GetInt(playerPrefSuccessCacheTimerKey,0) - getOfflineTimestamp();
	}

	private void setSuccessCooldown(string JSONToCach) {
		failedDownloadCooldown = defaultFailedDownloadCooldown;
		// The expiry is a Unix timestamp, so it survives restarts, unlike the Time.time failure
		// timer.
		PlayerPrefs.SetInt(playerPrefSuccessCacheTimerKey,getOfflineTimestamp() + cacheDuration);
		PlayerPrefs.SetString(playerPrefSuccessCacheValueKey,JSONToCach);
	}

	private int getOfflineTimestamp() {
		// Whole seconds since 1970 in UTC, truncated to int.
		return (int)(System.DateTime.UtcNow - new System.DateTime(1970,1,1)).TotalSeconds;
	}
}
