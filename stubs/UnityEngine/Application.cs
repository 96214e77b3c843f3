// Stand-in for the Unity engine (UnityEngine): Application, RuntimePlatform, NetworkReachability, SystemLanguage.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string s_persistentDataPath;
        internal static RuntimePlatform s_platform = RuntimePlatform.Android;
        internal static NetworkReachability s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => s_platform == RuntimePlatform.Android || s_platform == RuntimePlatform.IPhonePlayer;
        public static RuntimePlatform platform => s_platform;
        public static NetworkReachability internetReachability => s_reachability;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string version => "1.0";
        public static string unityVersion => "5.x-standin";
        public static string bundleIdentifier => "com.standin.game";
        public static string identifier => bundleIdentifier;
        public static string productName => "game";
        public static string companyName => "standin";
        public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
        public static string dataPath => AppContext.BaseDirectory;
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "unity-standin-cache");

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

        public static void OpenURL(string url) => Host.OpenedUrls.Add(url);

        public static void Quit() => Host.QuitRequested = true;

        public static void ExternalCall(string functionName, params object[] args) { }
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

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Unknown = 42,
    }
}
