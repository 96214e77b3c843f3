// Stand-in for the Unity engine (UnityEngine): the scene, the object life cycle and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> s_destroyQueue = new List<(Object, float)>();

        // > 0 while Instantiate builds a clone: no life-cycle calls until it is complete
        internal static int s_buildDepth;
        // > 0 while the host builds prefab-like assets (Host.BuildAsset): objects made are not in the scene
        internal static int s_assetDepth;
        internal static bool BuildingAssets => s_assetDepth > 0;

        internal static void Register(GameObject go) => s_objects.Add(go);

        internal static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (c is MonoBehaviour mb) s_behaviours.Add(mb);
        }

        static int s_destroyedInList;

        // Scene objects (not destroyed, not assets), in creation order (objects made while iterating are included).
        internal static List<GameObject> AllObjects => s_objects;

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < s_objects.Count; i++)
            {
                var go = s_objects[i];
                if (!go.m_destroyed && !go.m_isAsset) yield return go;
            }
        }

        static void CompactObjects()
        {
            if (s_destroyedInList == 0) return;
            s_objects.RemoveAll(g => g.m_destroyed);
            s_destroyedInList = 0;
        }

        internal static bool IsLive(GameObject go) => !ReferenceEquals(go, null) && !go.m_isAsset && !go.m_destroyed && s_buildDepth == 0;

        internal static void MarkAsset(GameObject root)
        {
            foreach (var go in root.Subtree(true).ToList()) go.m_isAsset = true;
        }

        // ---- life cycle ----

        internal static void DoAwake(MonoBehaviour mb)
        {
            if (mb.m_awoken || mb.m_destroyed) return;
            mb.m_awoken = true;
            Reflect.CallMessage(mb, "Awake");
        }

        internal static void DoEnable(MonoBehaviour mb)
        {
            if (mb.m_enableCalled || mb.m_destroyed) return;
            mb.m_enableCalled = true;
            Reflect.CallMessage(mb, "OnEnable");
        }

        internal static void DoDisable(MonoBehaviour mb)
        {
            if (!mb.m_enableCalled) return;
            mb.m_enableCalled = false;
            Reflect.CallMessage(mb, "OnDisable");
        }

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            var go = c.m_gameObject;
            if (!IsLive(go) || !go.activeInHierarchy) return;
            DoAwake(mb);
            if (mb.enabled && !mb.m_destroyed && go.activeInHierarchy) DoEnable(mb);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            var go = mb.m_gameObject;
            if (!IsLive(go) || !go.activeInHierarchy) return;
            if (mb.enabled)
            {
                DoAwake(mb);
                if (mb.enabled) DoEnable(mb);
            }
            else DoDisable(mb);
        }

        // Runs a change that may alter activeInHierarchy below root, then sends Awake/OnEnable/OnDisable as needed.
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            if (!IsLive(root)) { change(); return; }
            var before = root.Subtree(true).Select(g => (g, g.activeInHierarchy)).ToList();
            change();
            foreach (var (go, was) in before)
            {
                if (go.m_destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == was) continue;
                foreach (var c in go.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                    if (now)
                    {
                        if (!go.activeInHierarchy) break;
                        DoAwake(mb);
                        if (mb.enabled && go.activeInHierarchy) DoEnable(mb);
                    }
                    else
                    {
                        DoDisable(mb);
                        Coroutines.StopAll(mb);
                    }
                }
            }
        }

        // Awake/OnEnable for a freshly built hierarchy (Instantiate).
        internal static void Activate(GameObject root)
        {
            if (!IsLive(root)) return;
            foreach (var go in root.Subtree(false).ToList())
                foreach (var c in go.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed || !go.activeInHierarchy) continue;
                    DoAwake(mb);
                    if (mb.enabled && go.activeInHierarchy) DoEnable(mb);
                }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t <= 0f)
            {
                if (obj.m_destroyQueued) return;
                obj.m_destroyQueued = true;
            }
            s_destroyQueue.Add((obj, Time.time + Math.Max(0f, t)));
        }

        static void ProcessDestroyQueue()
        {
            if (s_destroyQueue.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < s_destroyQueue.Count; i++)
                if (s_destroyQueue[i].time <= Time.time) { due.Add(s_destroyQueue[i].obj); s_destroyQueue.RemoveAt(i); i--; }
            foreach (var o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.OnDestroyAsset();
                    obj.m_destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            bool live = IsLive(root);
            var list = root.Subtree(true).ToList();
            if (live)
            {
                foreach (var go in list)
                    foreach (var c in go.m_components.ToArray())
                        if (c is MonoBehaviour mb) DoDisable(mb);
                foreach (var go in list)
                    foreach (var c in go.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyCalled)
                        {
                            mb.m_destroyCalled = true;
                            Reflect.CallMessage(mb, "OnDestroy");
                        }
            }
            if (root.m_destroyed) return;
            var parent = root.transform.m_parent;
            if (!ReferenceEquals(parent, null)) parent.m_children.Remove(root.transform);
            root.transform.m_parent = null;
            foreach (var go in list)
            {
                foreach (var c in go.m_components)
                {
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    c.OnDestroyAsset();
                    c.m_destroyed = true;
                }
                go.m_destroyed = true;
                s_destroyedInList++;
            }
            if (s_destroyedInList > 4096) CompactObjects();
        }

        static void DestroyComponent(Component c)
        {
            var go = c.m_gameObject;
            if (c is MonoBehaviour mb)
            {
                if (IsLive(go))
                {
                    DoDisable(mb);
                    if (mb.m_awoken && !mb.m_destroyCalled)
                    {
                        mb.m_destroyCalled = true;
                        Reflect.CallMessage(mb, "OnDestroy");
                    }
                }
                Coroutines.StopAll(mb);
            }
            c.OnDestroyAsset();
            if (!ReferenceEquals(go, null)) go.m_components.Remove(c);
            c.m_destroyed = true;
        }

        // ---- frame loop ----

        static int s_inFrame;

        internal static void Frame()
        {
            if (System.Threading.Interlocked.Exchange(ref s_inFrame, 1) == 1)
                throw new InvalidOperationException("Host.Frame called while a frame is running (from game code, or from two threads: the engine is one global scene, tests using it must not run in parallel)");
            try { RunFrame(); }
            finally { System.Threading.Volatile.Write(ref s_inFrame, 0); }
        }

        /// <summary>
        /// Unlike Unity, a frame here never calls FixedUpdate, OnGUI or physics callbacks; only
        /// Start, Update, LateUpdate and coroutines run.
        /// </summary>
        static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();
            s_behaviours.RemoveAll(b => b.m_destroyed);
            var snapshot = s_behaviours.ToArray();

            foreach (var mb in snapshot)
            {
                if (mb.m_destroyed || !mb.m_enableCalled || mb.m_started || !IsLive(mb.m_gameObject)) continue;
                mb.m_started = true;
                object r = Reflect.CallMessage(mb, "Start");
                if (r is IEnumerator e && !mb.m_destroyed) Coroutines.Start(mb, e, null);
            }
            foreach (var mb in snapshot)
                if (!mb.m_destroyed && mb.m_enableCalled && mb.m_started && IsLive(mb.m_gameObject))
                    Reflect.CallMessage(mb, "Update");

            Coroutines.Run(false);

            foreach (var mb in snapshot)
                if (!mb.m_destroyed && mb.m_enableCalled && mb.m_started && IsLive(mb.m_gameObject))
                    Reflect.CallMessage(mb, "LateUpdate");

            Coroutines.Run(true);
            ProcessDestroyQueue();
            CompactObjects();
            Input.EndFrame();
            PlayerPrefs.Flush();

            if (WWW.InFlight > 0) System.Threading.Thread.Sleep(2);
        }

        internal static void Reset()
        {
            foreach (var go in s_objects.ToArray())
                if (!go.m_destroyed && ReferenceEquals(go.transform.m_parent, null))
                    DestroyNow(go);
            foreach (var go in s_objects.ToArray())
                if (!go.m_destroyed) DestroyNow(go);
            s_objects.Clear();
            s_destroyedInList = 0;
            s_behaviours.Clear();
            s_destroyQueue.Clear();
            s_buildDepth = 0;
            s_assetDepth = 0;
            Coroutines.Clear();
        }
    }

    public partial class Object
    {
        // hook for engine objects that hold resources (AssetBundle, AudioSource, ...)
        internal virtual void OnDestroyAsset() { }
    }
}
