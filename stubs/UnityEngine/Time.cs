// Stand-in for the Unity engine (UnityEngine): Time (simulated, advanced by Host.Frame).
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameDelta = 1f / 30f;
        static float s_time;
        static int s_frameCount;

        /// <summary>
        /// Each frame is fixed at 1/30 s here, unlike Unity's measured frame time.
        /// </summary>
        public static float deltaTime => FrameDelta * timeScale;
        public static float time => s_time;
        public static int frameCount => s_frameCount;
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            s_frameCount++;
            s_time += deltaTime;
        }

        internal static void Reset()
        {
            s_time = 0f;
            s_frameCount = 0;
            timeScale = 1f;
        }
    }
}
