// Stand-in for the Unity engine (UnityEngine): Screen, SystemInfo, GUI.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 640 by 1136 here, unlike Unity's real screen size.
        /// </summary>
        public static int width => 640;
        public static int height => 1136;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "StandIn Device";
        public static string operatingSystem => "Android OS 6.0 / API-23 (stand-in)";
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }
}
