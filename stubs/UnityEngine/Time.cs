// Stand-in for the Unity engine (UnityEngine): Time (simulated, advanced by Host.Frame).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameDelta = 1f / 30f;
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static float s_time;
        static int s_frameCount;

        public static float deltaTime => FrameDelta * timeScale;
        public static float unscaledDeltaTime => FrameDelta;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => s_time;
        public static float unscaledTime => s_time;
        public static float timeSinceLevelLoad => s_time;
        public static float fixedTime => s_time;
        public static int frameCount => s_frameCount;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;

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
