// Stand-in for the Unity engine (UnityEngine): Screen, SystemInfo, GUI.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 640;
        public static int height => 1136;
        public static float dpi => 326f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public static class SystemInfo
    {
        public static string deviceModel => "StandIn Device";
        public static string deviceName => "standin";
        public static string operatingSystem => "Android OS 6.0 / API-23 (stand-in)";
        public static string deviceUniqueIdentifier => "00000000-0000-0000-0000-000000000000";
        public static int systemMemorySize => 2048;
        public static int graphicsMemorySize => 512;
        public static int processorCount => Environment.ProcessorCount;
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static string TextField(Rect position, string text) => text;
    }
}
