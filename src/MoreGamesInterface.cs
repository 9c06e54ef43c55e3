using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Entry point for hooking the more games interface straight into your game.
/// Call Init() first, then use GetEntityList() and GetMoreGamesIcon().
/// </summary>
public class MoreGamesInterface : SingletonMono<MoreGamesInterface>
{
    public bool ignoreCache = false;	// use for debugging only.  When reading the app.json file in WebGL mode ignore cache

    public MoreGamesWorker MoreGames;

    /// <summary>
    /// Gets the game entity list and returns it.  NOTE: call Init() first or this will return null.
    /// </summary>
    /// <returns>The entity list.</returns>
    public static List<GameEntity> GetEntityList()
    {
        // Until Init runs, callers get null here and must handle it. After Init, the list is
        // whatever the worker currently holds and may still be loading.
        if (instance.MoreGames == null) {
            MDebug.LogError("[MoreGamesInterface] MoreGamesInterface has not been initialized.");
            return null;
        }
        return instance.MoreGames.entityList;
    }

	public static void Init(string host, string platform, System.Action<bool> finishedLoaded = null)
    {
        // Every call replaces the worker, so entries and the icon loaded by an earlier Init are
        // dropped. The loaded callback is passed on for the worker to invoke.
        instance.MoreGames = new MoreGamesWorker();
		instance.MoreGames.Init(host, platform, instance, finishedLoaded);
    }

    public static void Refresh(System.Action<bool> finishedLoaded = null)
    {
        if (instance.MoreGames == null) {
            MDebug.LogError("[MoreGamesInterface] MoreGamesInterface has not been initialized.");
            return;
        }
        // Reloads with the host and platform given to Init.
        instance.MoreGames.load(finishedLoaded);
    }
    /// <summary>
    /// Return the more games icon.
    /// </summary>
    /// <returns>The more games icon.</returns>
    /// <param name="defaultIcon">Default icon.</param>
    public static Sprite GetMoreGamesIcon(Sprite defaultIcon)
    {
        // Falls back to the caller's icon both before Init and when the catalogue supplies no
        // custom icon.
        if (instance.MoreGames != null && instance.MoreGames.moreGamesIcon != null) {
            return instance.MoreGames.moreGamesIcon;
        }
        return defaultIcon;
    }
}

[System.Serializable]
public struct MoreGamesJSONParser {
    public List<GameEntityRaw> games;


    public static MoreGamesJSONParser CreateFromJSON(string jsonString)
    {
        // JsonUtility needs a top-level object, so the server must send {"games":[...]} and not a
        // bare array. Missing fields get default values and do not cause an error.
        return JsonUtility.FromJson<MoreGamesJSONParser>(jsonString);
    }
}
[System.Serializable]
public struct GameEntity {
    public string appID;            // Your android application id for this app
    public string adType;           // The type of menu icon this is ICON, ROUND, COVER_STRIP, CTA_COVER_STRIP, FEATURED
    public string desc;             // The description of this app
    public Sprite logo;            // A logo that is displayed on the menu item
    public Sprite banner;          // A Banner that is displayed next to the logo
    public string store;            // A link to instruct the user to download this game.
    public string lastUpdate;        // A UNIX UTC timestamp of when the app was last updated
    public Sprite bgImg;                // a background that will be tiled
    public Sprite mgButton;            // the button to display the moregames menu
    public string bgColour;         // the colour to use as the background
    public string borderColour;         // the colour to use for the border.
    public int bgTileCount;         // how many times to tile the bgImg over the background.
    public float bgTileRotation;     // rotate the bgImg by this many degrees during tiling.
    public Sprite ctaImg;              // an image to display on the left side over the mgButton and should be a smaller square image to click on.
    public string ctaLink;          // link to a website to use for ctaImg, if you are wanting to display your website instead of linking off to the store.
    public List<GameEvent> events;  // event list where you can select a time range and show a special banner
    public string title;            // the title of the event
    public bool hide;               // hide all ads from display -- global for all versions
    public bool silentUpdate;       // the app store has been updated but don't send a push notification saying so
    
    
    /// <summary>
    /// Sprites are resolved through the singleton's worker, so MoreGamesInterface.Init must already
    /// have created MoreGames before any entity is built, or this throws.
    /// </summary>
    public GameEntity(GameEntityRaw rawEntity) {
        this.appID = rawEntity.appID;
        this.adType = rawEntity.adType;
        this.desc = rawEntity.desc;
        this.logo = MoreGamesInterface.instance.MoreGames.getSprite(rawEntity.logo);
        this.banner = MoreGamesInterface.instance.MoreGames.getSprite(rawEntity.banner);
        this.store = rawEntity.store;
        this.lastUpdate = rawEntity.lastUpdate;
        this.hide = rawEntity.hide;
        this.silentUpdate = rawEntity.silentUpdate;
        this.bgImg = MoreGamesInterface.instance.MoreGames.getSprite(rawEntity.bgImg);
        this.mgButton = MoreGamesInterface.instance.MoreGames.getSprite(rawEntity.mgButton);
        this.bgColour = rawEntity.bgColour;
        this.borderColour = rawEntity.borderColour;
        this.bgTileCount = rawEntity.bgTileCount;
        this.bgTileRotation = rawEntity.bgTileRotation;
        this.ctaImg = MoreGamesInterface.instance.MoreGames.getSprite(rawEntity.ctaImg);
        this.ctaLink = rawEntity.ctaLink;
        this.events = GameEventRawToGameEvent(rawEntity.events);
        this.title = rawEntity.title;

        // The cache fields start at their "not computed" markers, so the first property read
        // parses lastUpdate. A struct constructor must assign every field.
        _lastUpdateUnixTimestamp = 0;
        _lastUpdateDateTime = System.DateTime.MinValue;
    }

    System.DateTime _lastUpdateDateTime;
    public System.DateTime lastUpdateDateTime {
        get {
            // DateTime.MinValue marks "not yet computed". The result is always 1970-01-01 plus at
            // least one second, so it never equals MinValue again and the value is cached after
            // the first read.
            if (_lastUpdateDateTime == System.DateTime.MinValue) {
                _lastUpdateDateTime = new System.DateTime(1970,1,1);
                // With silentUpdate set, the date stays at 1970-01-01 00:00:00 and does not move
                // to the real update time. Sorting or "new" checks then treat the entry as never
                // updated.
                if (!silentUpdate) {
                    _lastUpdateDateTime = _lastUpdateDateTime.AddSeconds(lastUpdateUnixTimestamp);
                }
            }
            return _lastUpdateDateTime;
        }
    }
    int _lastUpdateUnixTimestamp;
    /// <summary>
    /// Get an estimation of when the game was last updated in a UNIX timestamp.
    /// e.g. Unix timestamp is the number of seconds since Jan 1st, 1970.
    /// </summary>
    /// <value>The last update unix timestamp.</value>
    public int lastUpdateUnixTimestamp {
        get {
            // Zero doubles as "not yet computed", so the parse runs only once. A silent update or
            // an unparsable lastUpdate stores 1 instead of 0, so the fallback is also cached and
            // is not re-parsed on every read.
            if (_lastUpdateUnixTimestamp==0) {
                if (silentUpdate || !int.TryParse(lastUpdate,out _lastUpdateUnixTimestamp)) {
                    _lastUpdateUnixTimestamp = 1;
                }
            }
            return _lastUpdateUnixTimestamp;
        }
    }

    static List<GameEvent> GameEventRawToGameEvent(List<GameEventRaw> rawEventList) {
        List<GameEvent> eventList = new List<GameEvent>();
        // The raw event list must not be null, or this throws. An empty list gives an empty,
        // non-null events list.
        for (int i=0;i<rawEventList.Count;i++) {
            eventList.Add(new GameEvent(rawEventList[i]));
        }
        return eventList;
    }
}
[System.Serializable]
public struct GameEvent {
    public string title;
    public string start;
    public string end;


    public GameEvent(GameEventRaw rawEvent) {
        this.title = rawEvent.title;
        this.start = rawEvent.start;
        this.end = rawEvent.end;

        _startDateTime = System.DateTime.MinValue;
        _startUnixTimestamp = 0;
        _endDateTime = System.DateTime.MinValue;
        _endUnixTimestamp = 0;
    }
    

    System.DateTime _startDateTime;
    public System.DateTime startDateTime {
        get {
            // The epoch DateTime is built with unspecified Kind, so compare it against
            // DateTime.UtcNow and not local time when testing whether an event is live.
            if (_startDateTime == System.DateTime.MinValue) {
                _startDateTime = new System.DateTime(1970,1,1);
                _startDateTime = _startDateTime.AddSeconds(startUnixTimestamp);
            }
            return _startDateTime;
        }
    }
    int _startUnixTimestamp;
    /// <summary>
    /// Get the start of the event as a UNIX timestamp.
    /// e.g. Unix timestamp is the number of seconds since Jan 1st, 1970.
    /// </summary>
    /// <value>The start unix timestamp.</value>
    public int startUnixTimestamp {
        get {
            // Same lazy cache as the entity timestamp. An unparsable start becomes 1, which is
            // 1970-01-01 00:00:01. A literal "0" from the server is parsed again on each read, but
            // it still returns 0.
            if (_startUnixTimestamp==0) {
                if (!int.TryParse(start,out _startUnixTimestamp)) {
                    _startUnixTimestamp = 1;
                }
            }
            return _startUnixTimestamp;
        }
    }


    System.DateTime _endDateTime;
    public System.DateTime endDateTime {
        get {
            if (_endDateTime == System.DateTime.MinValue) {
                _endDateTime = new System.DateTime(1970,1,1);
                _endDateTime = _endDateTime.AddSeconds(endUnixTimestamp);
            }
            return _endDateTime;
        }
    }
    int _endUnixTimestamp;
    /// <summary>
    /// Get the end of the event as a UNIX timestamp.
    /// e.g. Unix timestamp is the number of seconds since Jan 1st, 1970.
    /// </summary>
    /// <value>The end unix timestamp.</value>
    public int endUnixTimestamp {
        get {
            // An unparsable end also becomes 1, so an event with a bad end appears to have
            // finished in 1970. Values above int.MaxValue (after 2038-01-19) fail to parse and
            // fall back the same way.
            if (_endUnixTimestamp==0) {
                if (!int.TryParse(end,out _endUnixTimestamp)) {
                    _endUnixTimestamp = 1;
                }
            }
            return _endUnixTimestamp;
        }
    }
}
