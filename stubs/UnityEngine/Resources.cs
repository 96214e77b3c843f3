// Stand-in for the Unity engine (UnityEngine): Resources (served from what the host registers, see Host).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_factoryCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        internal static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.m_isAsset) Engine.MarkAsset(go);
            s_registry[Key(path)] = asset;
        }

        internal static void ResetRegistry()
        {
            s_registry.Clear();
            s_factoryCache.Clear();
        }

        static Object Find(string path)
        {
            string key = Key(path);
            if (s_registry.TryGetValue(key, out var o) && !Object.IsNull(o)) return o;
            if (s_factoryCache.TryGetValue(key, out o) && (o == null || !Object.IsNull(o))) return o;
            var factory = Host.ResourceFactory;
            o = factory == null ? null : factory(key);
            if (o is GameObject go && !go.m_isAsset) Engine.MarkAsset(go);
            s_factoryCache[key] = o;
            return o;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = Find(path);
            if (o == null) return null;
            if (o is GameObject go && systemTypeInstance != typeof(GameObject) && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return go.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// This stub unloads nothing and returns a new AsyncOperation, unlike Unity, which frees
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
