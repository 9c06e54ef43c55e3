// Stand-in for the Unity engine's Random: one seeded generator (InitState) behind Range, value and onUnitSphere.
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// System.Random backs every value, so a seed passed to InitState gives a different
        /// sequence from Unity's own generator.
        /// </summary>
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value => rng.Next(0, 16777217) / 16777216f;

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? rng.Next(min, max) : max + 1 + rng.Next(0, min - max);
        }

        public static float Range(float min, float max) => min + (max - min) * value;

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = 2f * (float)rng.NextDouble() - 1f, a = 2f * Mathf.PI * (float)rng.NextDouble();
                float r = (float)System.Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)System.Math.Cos(a), r * (float)System.Math.Sin(a), z);
            }
        }
    }
}
