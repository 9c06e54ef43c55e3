// Stand-in for the Unity engine's Application (platform, paths, URLs, quit, log events) and its enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, WebGLPlayer = 17
    }

    /// <summary>
    /// Unity's LogType also has Assert (1); this stub leaves it out.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_Persistent = Path.GetFullPath("userdata");
        static bool s_Made;

        /// <summary>
        /// Unity's platform and isMobilePlatform are read-only and report the running device; here
        /// both are settable.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isMobilePlatform { get; set; } = true;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string identifier { get; set; } = "";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        /// <summary>
        /// Unity's is read-only and platform-chosen; this one is settable.
        /// </summary>
        public static string persistentDataPath
        {
            get { if (!s_Made) { Directory.CreateDirectory(s_Persistent); s_Made = true; } return s_Persistent; }
            set { s_Persistent = Path.GetFullPath(value); s_Made = false; }
        }

        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>
        /// Unity opens the URL; this stub only records and logs it.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            EngineLoop.QuitRequested = true;
            EngineLoop.SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }
}
