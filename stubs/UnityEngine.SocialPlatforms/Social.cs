// Stand-in for the Unity engine's Social API (UnityEngine.SocialPlatforms): interfaces, Social.Active and a local platform whose signed-in player keeps scores and achievements in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface IScore
    {
        long value { get; set; }
        string userID { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    // The platform Social.Active starts with: the local player signs in on Authenticate; best scores and achievement
    // progress are kept in memory and in a JSON file under Application.persistentDataPath, reloaded when that folder changes.
    public class Local : ISocialPlatform
    {
        readonly LocalUser user;
        Dictionary<string, Dictionary<string, double>> store;
        string storePath;

        public Local() : this("social_local.json", "Local") { }

        protected Local(string fileName, string platformName)
        {
            FileName = fileName;
            PlatformName = platformName;
            user = new LocalUser();
        }

        protected string FileName { get; private set; }
        protected string PlatformName { get; private set; }
        public ILocalUser localUser { get { return user; } }

        /// <summary>
        /// Scores and achievement progress are written to a file here and survive restarts; Unity's
        /// Local platform keeps them only in memory.
        /// </summary>
        Dictionary<string, double> Table(string name)
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (store == null || path != storePath)
            {
                storePath = path;
                store = null;
                try { if (File.Exists(path)) store = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, double>>>(File.ReadAllText(path)); }
                catch (Exception e) { Debug.LogWarning("[" + PlatformName + "] could not read " + path + ": " + e.Message); }
                if (store == null) store = new Dictionary<string, Dictionary<string, double>>();
            }
            if (!store.TryGetValue(name, out var table)) store[name] = table = new Dictionary<string, double>();
            return table;
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(storePath)));
            File.WriteAllText(storePath, JsonSerializer.Serialize(store));
        }

        protected virtual string MapId(string id) { return id; }

        // Progress never goes down; 100 or more completes the achievement.
        protected bool SetProgress(string achievementID, double progress)
        {
            if (!user.authenticated || string.IsNullOrEmpty(achievementID)) return false;
            var table = Table("achievements");
            string id = MapId(achievementID);
            table.TryGetValue(id, out double old);
            table[id] = Math.Max(old, Math.Min(100.0, progress));
            Save();
            Debug.Log("[" + PlatformName + "] achievement " + id + " at " + table[id] + "%");
            return true;
        }

        protected double GetProgress(string achievementID)
        {
            Table("achievements").TryGetValue(MapId(achievementID), out double p);
            return p;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = SetProgress(achievementID, progress);
            if (callback != null) callback(ok);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            // Any non-empty board name is accepted here; Unity's Local platform fails the report
            // when no leaderboard has that id.
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                var table = Table("scores");
                string id = MapId(board);
                // Only the best score per board is kept here; Unity's Local platform appends every
                // reported score to the leaderboard's list.
                if (!table.TryGetValue(id, out double best) || score > best) table[id] = score;
                Save();
                Debug.Log("[" + PlatformName + "] score " + score + " reported to " + id);
            }
            if (callback != null) callback(ok);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var list = new List<IAchievement>();
            if (user.authenticated)
                foreach (var e in Table("achievements")) list.Add(new Achievement(e.Key, e.Value));
            if (callback != null) callback(list.ToArray());
        }

        internal bool LoadScores(Leaderboard board)
        {
            if (!user.authenticated) return false;
            board.SetScores(Table("scores").TryGetValue(MapId(board.id ?? ""), out double best)
                ? new IScore[] { new Score((long)best, user.id) } : new IScore[0]);
            return true;
        }

        public ILeaderboard CreateLeaderboard() { return new Leaderboard(this); }
        public void ShowAchievementsUI() { Debug.Log("[" + PlatformName + "] ShowAchievementsUI"); }
        public void ShowLeaderboardUI() { Debug.Log("[" + PlatformName + "] ShowLeaderboardUI"); }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        public string id { get { return "local"; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            if (callback != null) callback(true);
        }
    }

    public class Achievement : IAchievement
    {
        public Achievement(string id, double percentCompleted) { this.id = id; this.percentCompleted = percentCompleted; }
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }
    }

    public class Score : IScore
    {
        public Score(long value, string userID) { this.value = value; this.userID = userID; }
        public long value { get; set; }
        public string userID { get; private set; }
    }

    public class Leaderboard : ILeaderboard
    {
        readonly Local platform;
        internal Leaderboard(Local platform) { this.platform = platform; scores = new IScore[0]; }
        public string id { get; set; }
        public IScore[] scores { get; private set; }
        internal void SetScores(IScore[] s) { scores = s; }
        public void LoadScores(Action<bool> callback)
        {
            bool ok = platform.LoadScores(this);
            if (callback != null) callback(ok);
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter { internal static class NamespaceMarker { } }
