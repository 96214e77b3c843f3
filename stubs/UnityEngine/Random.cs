// Stand-in for the Unity engine (UnityEngine): Random (System.Random with a host-settable seed).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random(0);

        // Host.SetRandomSeed
        internal static void SetSeed(int seed) => s_rng = new System.Random(seed);

        public static void InitState(int seed) => SetSeed(seed);

        [System.Obsolete("use InitState")]
        public static int seed { set => SetSeed(value); }

        // float: min inclusive, max inclusive
        public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);

        // int: min inclusive, max exclusive (returns min when max <= min)
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);

        public static float value => (float)s_rng.NextDouble();

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}
