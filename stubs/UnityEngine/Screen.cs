// Stand-in for the Unity engine's Screen (window size the host sets, display modes), Resolution and SleepTimeout.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static readonly int[,] modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };

        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        // The desktop player remembers the window it was given in its prefs and opens with it next time (RestoreSaved).
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            PlayerPrefs.SetInt("Screenmanager Fullscreen mode", fullscreen ? 1 : 0);
        }

        public static void RestoreSaved()
        {
            width = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1280);
            height = PlayerPrefs.GetInt("Screenmanager Resolution Height", 720);
            fullScreen = PlayerPrefs.GetInt("Screenmanager Fullscreen mode", 1) == 1;
        }

        /// <summary>
        /// The desktop size is the window size raised to at least 1920x1080, with a fixed 60 Hz,
        /// unlike Unity, which reports the real monitor mode.
        /// </summary>
        public static Resolution currentResolution =>
            new Resolution { width = System.Math.Max(1920, width), height = System.Math.Max(1080, height), refreshRate = 60 };

        public static Resolution[] resolutions
        {
            get
            {
                Resolution desk = currentResolution;
                var list = new System.Collections.Generic.List<Resolution>();
                for (int i = 0; i < modes.GetLength(0); i++)
                    if (modes[i, 0] <= desk.width && modes[i, 1] <= desk.height) list.Add(new Resolution { width = modes[i, 0], height = modes[i, 1], refreshRate = 60 });
                if (desk.width > 1920 || desk.height > 1080) list.Add(desk);
                return list.ToArray();
            }
        }
    }
}
