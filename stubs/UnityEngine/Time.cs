// Stand-in for the Unity engine's Time: a fixed 1/60 s step per frame, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal const double Step = 1.0 / 60.0;
        internal static double s_Time, s_Unscaled, s_Realtime, s_LevelLoad, s_Delta, s_UnscaledDelta;
        static float s_Scale = 1f;

        public static float time => (float)s_Time;
        public static float deltaTime => (float)s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => (float)s_UnscaledDelta;
        public static float realtimeSinceStartup => (float)s_Realtime;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoad);
        public static int frameCount { get; internal set; }
        public static float timeScale
        {
            get { return s_Scale; }
            set { s_Scale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            frameCount++;
            s_UnscaledDelta = Step;
            s_Delta = Step * s_Scale;
            s_Unscaled += Step;
            s_Realtime += Step;
            s_Time += s_Delta;
        }

        internal static void LevelLoaded() { s_LevelLoad = s_Time; }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_Realtime = s_LevelLoad = s_Delta = s_UnscaledDelta = 0;
            s_Scale = 1f;
            frameCount = 0;
        }
    }
}
