// Stand-in for the Google Play Games plug-in: PlayGamesPlatform (a signed-in local player whose scores and achievement steps are kept in a file) and the BasicApi configuration builder.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    // Incremental achievements are taken as 100 steps, so steps and percent are the same number.
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;
        readonly Dictionary<string, string> idMap = new Dictionary<string, string>();

        PlayGamesPlatform() : base("playgames.json", "PlayGames") { }

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        /// <summary>
        /// Unlike the plug-in, which keeps the configuration for the client it builds, this only
        /// logs it, so EnableSavedGames changes nothing.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (DebugLogEnabled) Debug.Log("[PlayGames] initialized, saved games " + configuration.EnableSavedGames);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void AddIdMapping(string fromId, string toId) { idMap[fromId] = toId; }

        protected override string MapId(string id) { return id != null && idMap.TryGetValue(id, out string to) ? to : id; }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            bool ok = SetProgress(achievementID, GetProgress(achievementID) + steps);
            if (callback != null) callback(ok);
        }

        public void SetStepsAtLeast(string achievementID, int steps, Action<bool> callback)
        {
            bool ok = SetProgress(achievementID, steps);
            if (callback != null) callback(ok);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            bool savedGames;
            public Builder EnableSavedGames() { savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { EnableSavedGames = savedGames }; }
        }
    }
}
