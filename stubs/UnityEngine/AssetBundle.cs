// Stand-in for the Unity engine (UnityEngine): AssetBundle read from a zip archive (text entries become TextAssets).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        static readonly string[] s_textExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".yml" };

        [NonSerialized] readonly Dictionary<string, byte[]> m_entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        [NonSerialized] readonly Dictionary<(string, Type), Object> m_loaded = new Dictionary<(string, Type), Object>();
        [NonSerialized] bool m_unloaded;

        AssetBundle() { }

        // null (with an error logged, as Unity does) when the bytes are not a zip archive
        internal static AssetBundle FromBytes(byte[] bytes, string source)
        {
            try
            {
                var ab = new AssetBundle { name = source == null ? "" : Path.GetFileNameWithoutExtension(source.Split('?')[0]) };
                using (var zip = new ZipArchive(new MemoryStream(bytes ?? new byte[0]), ZipArchiveMode.Read))
                    foreach (var e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using var s = e.Open();
                        using var ms = new MemoryStream();
                        s.CopyTo(ms);
                        ab.m_entries[e.FullName.Replace('\\', '/')] = ms.ToArray();
                    }
                return ab;
            }
            catch (Exception e)
            {
                Debug.LogError("The AssetBundle '" + source + "' can't be loaded because it was not built with the right version or build target. (" + e.Message + ")");
                return null;
            }
        }

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) => FromBytes(binary, "memory");

        // entry matching name: full path or file name, with or without extension, case-insensitive
        string FindEntry(string name)
        {
            if (m_unloaded || string.IsNullOrEmpty(name)) return null;
            name = name.Replace('\\', '/');
            if (m_entries.ContainsKey(name)) return m_entries.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            foreach (var k in m_entries.Keys)
            {
                string file = Path.GetFileName(k);
                if (string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(k.Substring(0, k.Length - Path.GetExtension(k).Length), name, StringComparison.OrdinalIgnoreCase))
                    return k;
            }
            return null;
        }

        public bool Contains(string name) => FindEntry(name) != null;

        public Object Load(string name) => Load(name, typeof(Object));

        public Object Load(string name, Type type)
        {
            string key = FindEntry(name);
            if (key == null) return null;
            type = type ?? typeof(Object);
            string ext = Path.GetExtension(key).ToLowerInvariant();
            Type made;
            if (type == typeof(Object))
            {
                if (s_textExtensions.Contains(ext)) made = typeof(TextAsset);
                else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") made = typeof(Texture2D);
                else if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") made = typeof(AudioClip);
                else made = typeof(GameObject);
            }
            else if (type == typeof(Texture)) made = typeof(Texture2D);
            else made = type;

            if (m_loaded.TryGetValue((key, made), out var cached) && !IsNull(cached)) return cached;
            Object o = Make(key, made);
            if (o != null) m_loaded[(key, made)] = o;
            return o;
        }

        Object Make(string key, Type type)
        {
            string assetName = Path.GetFileNameWithoutExtension(key);
            byte[] data = m_entries[key];
            if (type == typeof(TextAsset)) return new TextAsset(assetName, data);
            // An empty GameObject named after the entry, with its bytes unread, where a Unity
            // prefab brings its stored children and components.
            if (type == typeof(GameObject)) return Host.BuildAsset(() => new GameObject(assetName));
            // The image bytes are never decoded: every texture comes out 1×1, where Unity gives
            // the stored image's size and pixels.
            if (type == typeof(Texture2D)) { var t = new Texture2D(1, 1) { name = assetName }; return t; }
            // Every clip has length 0, so a source that doesn't loop stops counting as playing
            // once Time.time moves past its start; a Unity clip keeps its real length.
            if (type == typeof(AudioClip)) return new AudioClip(assetName, 0f);
            if (type == typeof(Material)) return new Material((Shader)null) { name = assetName };
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var go = Host.BuildAsset(() => new GameObject(assetName));
                return go.AddComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                try
                {
                    var o = (Object)Activator.CreateInstance(type, true);
                    o.name = assetName;
                    return o;
                }
                catch (MissingMethodException) { return null; }
            }
            return null;
        }

        // Unload(true) also destroys the assets loaded from it
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_unloaded) return;
            m_unloaded = true;
            if (unloadAllLoadedObjects)
                foreach (var o in m_loaded.Values) if (!IsNull(o)) DestroyImmediate(o);
            m_loaded.Clear();
        }

        internal override void OnDestroyAsset() => Unload(false);
    }
}
