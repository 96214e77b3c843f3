// Stand-in for the Unity engine (UnityEngine): Application, RuntimePlatform, NetworkReachability.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_persistentDataPath;
        /// <summary>
        /// Android until changed, whichever machine runs it, where Unity reports the platform it
        /// actually runs on.
        /// </summary>
        internal static RuntimePlatform s_platform = RuntimePlatform.Android;
        internal static NetworkReachability s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool isPlaying => true;
        public static RuntimePlatform platform => s_platform;
        public static NetworkReachability internetReachability => s_reachability;
        public static int targetFrameRate { get; set; } = -1;

        internal static string s_streamingAssetsPath;

        // Host.SetStreamingAssetsPath, else $UNITY_STREAMING_ASSETS_PATH, else StreamingAssets beside the program
        public static string streamingAssetsPath =>
            s_streamingAssetsPath ?? Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
                    Directory.CreateDirectory(p);
                    s_persistentDataPath = p;
                }
                return s_persistentDataPath;
            }
        }

        internal static void SetPersistentDataPath(string path)
        {
            PlayerPrefs.Flush();
            Directory.CreateDirectory(path);
            s_persistentDataPath = path;
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// Only records the URL in Host.OpenedUrls, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Host.OpenedUrls.Add(url);

        /// <summary>
        /// Only sets Host.QuitRequested, where Unity shuts the running player down.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }
}
