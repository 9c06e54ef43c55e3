// Stand-in for the Unity engine's Time: a fixed 1/60 s step per frame.
namespace UnityEngine
{
    public static class Time
    {
        internal const double Step = 1.0 / 60.0;
        internal static double s_Time, s_Realtime, s_LevelLoad, s_Delta;

        public static float time => (float)s_Time;
        public static float deltaTime => (float)s_Delta;
        public static float realtimeSinceStartup => (float)s_Realtime;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoad);
        public static int frameCount { get; internal set; }

        internal static void Advance()
        {
            frameCount++;
            s_Delta = Step;
            // Real time advances by the fixed step too, unlike Unity, where it follows the wall
            // clock.
            s_Realtime += Step;
            s_Time += s_Delta;
        }

        internal static void LevelLoaded() { s_LevelLoad = s_Time; }

        internal static void Reset()
        {
            s_Time = s_Realtime = s_LevelLoad = s_Delta = 0;
            frameCount = 0;
        }
    }
}
