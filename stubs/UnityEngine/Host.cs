// Stand-in for the Unity engine (UnityEngine): Host, the API the player program and tests use to drive the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        static readonly object s_lock = new object();
        static readonly List<string> s_errors = new List<string>();

        /// <summary>Every Debug.LogError / LogException text (exceptions from Update and coroutines included).</summary>
        public static IReadOnlyList<string> Errors { get { lock (s_lock) return s_errors.ToArray(); } }

        /// <summary>Clears Errors.</summary>
        public static void ClearErrors() { lock (s_lock) s_errors.Clear(); }

        internal static void AddError(string text) { lock (s_lock) s_errors.Add(text); }

        /// <summary>URLs passed to Application.OpenURL (no browser is opened).</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>True once Application.Quit() has been called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame: Time advances by 1/30 s; Start, Update, coroutines, LateUpdate, end-of-frame coroutines, then pending Destroy.</summary>
        public static void Frame() => Engine.Frame();

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        /// <summary>Runs frames until condition is true (checked before each frame); false if it did not become true within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Engine.Frame();
            }
            return condition();
        }

        /// <summary>
        /// Destroys every object (OnDestroy is called), clears coroutines, Invokes, pending destroys, registered resources,
        /// Errors, OpenedUrls, QuitRequested, input and Caching state, and sets Time back to 0. Keeps ResourceFactory,
        /// the persistent data path (and PlayerPrefs), the platform and the random state.
        /// </summary>
        public static void Reset()
        {
            Engine.Reset();
            PlayerPrefs.Flush();
            Resources.ResetRegistry();
            Caching.Reset();
            Input.Reset();
            Time.Reset();
            OpenedUrls.Clear();
            QuitRequested = false;
            ClearErrors();
        }

        // ---- resources ----

        /// <summary>Makes Resources.Load(path) return asset (a GameObject becomes a prefab-like asset: out of the scene, no life cycle).</summary>
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        /// <summary>Consulted by Resources.Load when nothing is registered for a path; its result is cached per path (null = not found).</summary>
        public static Func<string, Object> ResourceFactory { get; set; }

        /// <summary>Runs build with every GameObject it creates made a prefab-like asset (not in the scene, no Awake/Start/Update).</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            Engine.s_assetDepth++;
            try { return build(); }
            finally { Engine.s_assetDepth--; }
        }

        /// <summary>A new empty prefab-like asset GameObject; children parented to it become assets too.</summary>
        public static GameObject CreatePrefab(string name) => BuildAsset(() => new GameObject(name));

        /// <summary>All GameObjects of the scene (not destroyed, not assets), in creation order.</summary>
        public static GameObject[] SceneObjects() => new List<GameObject>(Engine.SceneObjects()).ToArray();

        // ---- environment ----

        /// <summary>Sets Application.persistentDataPath (created if missing) and reloads PlayerPrefs from it.</summary>
        public static void SetPersistentDataPath(string path) => Application.SetPersistentDataPath(path);

        public static void SetRandomSeed(int seed) => Random.SetSeed(seed);

        // ---- input ----

        /// <summary>Presses and releases the left mouse button at position over two frames.</summary>
        public static void Click(Vector2 position)
        {
            Input.SetMouse(position, true);
            Engine.Frame();
            Input.SetMouse(position, false);
            Engine.Frame();
        }

        /// <summary>Touches reported from the next frame on (none by default); pass nothing to clear.</summary>
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        /// <summary>Makes Input.GetKeyDown(key) true during the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.PressKey(key);
    }
}
