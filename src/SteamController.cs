using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

public class SteamController : SingletonMono<SteamController>
{
    // helps synch events that happen before and after currency data is retrieved
    public static bool currencyRetrieved;

    public bool pretendAllPilotsDLCOwned;
    public string highScoresBoardID;
    public string ballScoresBoardID;
    public string saveFileName = "playersave.txt";

    public List<string> leaderboardIDs = new List<string>();

    [SerializeField]
    private bool useSteamInEditor;
    [SerializeField]
    private bool dontGetCloudSave;
    
    /// <summary>
    /// Scans the scene on every read, so it is costly in per-frame code.
    /// </summary>
    public static bool instanceExists { get { return FindObjectOfType<SteamController>(); } }
    private const uint appID = 702810;
    private const uint allPilotsDLCAppID = 865120;
    /// <summary>
    /// These are compile-time constants, so every branch that checks them for true is dead code.
    /// </summary>
    public const bool steamworksPresent = false;
    public const bool usingSteam = false;
    public const bool steamConnected = false;
    public const bool allPilotsDLCOwned = false;

    public bool dummyLeaderboardResults;
    public LeaderboardEntry dummyPlayerEntry;
    public TextAsset iapsJson;
    public TextAsset pricingMatrixJson;
    public static string currencyCode = "USD";
    
    
    ////////////////////////////////////////////////////////////////////////////////
    //
    //   API List
    //
    ////////////////////////////////////////////////////////////////////////////////
    //
    //   public static void DoWhenCurrencyRetrieved(System.Action action)
    //   public static string GetCloudSave();
    //   public static void SaveToCloud(string data);
    //   public static void DeleteCloudSave();
    //   public static void SetStat(string id, int progress);
    //   public static void SetStat(string id, float progress);
    //   public static void UnlockAchievement(string id);
    //   public static void ResetAchievements()
    //   public static void EraseLeaderboardScore(string id)
    //   public static void UpdateLeaderboardScore(string id, int score, string pilotKey, string boostKey, int hashcode, int gameSeconds);
    //   public static void GetLeaderboardEntries(string id, Action<LeaderboardEntry[], bool> callback, bool global, int startIndex, int endIndex);
    //   public static void GetCurrentPlayerLeaderboardEntry(string boardID, Action<LeaderboardEntry[], bool> callback);
    //   public static void LoadFriendScores(string id, Action<Dictionary<string, object>> successAction);
    //   public static string GetCurrentPlayerName();
    //   public static ulong GetCurrentPlayerID();
    //   public static void GetAchievementProgress(System.Action<IAchievement[]> callback);
    //   public static void StartPurchase(string itemId, Action<bool> purchaseResultCallback);
    //   public static void GetPlayersDurableItems(Action<List<string>> completion);
    //   public static void GetSteamDefinedIAPs(System.Action<List<SteamIAPProduct>> completion);

    public static void DoWhenCurrencyRetrieved(Action action)
    {
    }

    /// <summary>
    /// Always null, so callers must treat a missing cloud save as the normal case.
    /// </summary>
    public static string GetCloudSave()
    {
        return null;
    }

    public static void SaveToCloud(string data)
    {
    }

    public static void DeleteCloudSave()
    {
    }

    public static void SetStat(string id, int progress)
    {
    }

    public static void SetStat(string id, float progress)
    {
    }

    public static void UnlockAchievement(string id)
    {
    }

    public static void ResetAchievements()
    {
    }

    public static void EraseLeaderboardScore(string id)
    {
    }

    public static void UpdateLeaderboardScore(string id, int score, string pilotKey, string boostKey, int hashcode, int gameSeconds)
    {
    }

    /// <summary>
    /// Invokes the callback synchronously with an empty array and false, before this method
    /// returns.
    /// </summary>
    public static void GetLeaderboardEntries(string id, Action<LeaderboardEntry[], bool> callback, bool global, int startIndex, int endIndex)
    {
        callback(new LeaderboardEntry[0], false);
    }

    /// <summary>
    /// Same as GetLeaderboardEntries: an immediate empty result flagged false.
    /// </summary>
    public static void GetCurrentPlayerLeaderboardEntry(string boardID, Action<LeaderboardEntry[], bool> callback)
    {
        callback(new LeaderboardEntry[0], false);
    }

    public static void LoadFriendScores(string id, Action<Dictionary<string, object>> successAction)
    {
    }

    /// <summary>
    /// Placeholder text that may show up in the UI as the player's name.
    /// </summary>
    public static string GetCurrentPlayerName()
    {
        return "STEAMWORKS NOT PRESENT";
    }

    /// <summary>
    /// Zero here means no player ID is available.
    /// </summary>
    public static ulong GetCurrentPlayerID()
    {
        return 0;
    }

    /// <summary>
    /// Never invokes the callback, so anything waiting on it never resumes.
    /// </summary>
    public static void GetAchievementProgress(Action<IAchievement[]> callback)
    {
    }

    /// <summary>
    /// The purchase callback is never invoked, so the caller gets no result.
    /// </summary>
    public static void StartPurchase(string itemId, Action<bool> purchaseResultCallback)
    {
    }

    public static void GetPlayersDurableItems(Action<List<string>> completion)
    {
    }

    public static void GetSteamDefinedIAPs(Action<List<SteamIAPProduct>> completion)
    {
    }
}
