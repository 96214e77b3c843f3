// Stand-in for the Unity engine (UnityEngine): Random (System.Random with a host-settable seed).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random(0);

        // Host.SetRandomSeed
        internal static void SetSeed(int seed) => s_rng = new System.Random(seed);

        // float: min inclusive, max inclusive
        public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);

        // int: min inclusive, max exclusive (returns min when max <= min)
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
    }
}
