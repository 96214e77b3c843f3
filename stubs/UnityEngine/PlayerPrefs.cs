// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept as JSON in Application.persistentDataPath/PlayerPrefs.json
// (written on Save, at the end of every frame with changes, on Host.Reset / SetPersistentDataPath and at process exit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Entry
        {
            public string t { get; set; }
            public string v { get; set; }
        }

        static Dictionary<string, Entry> s_values;
        static bool s_dirty;
        static readonly object s_lock = new object();

        static PlayerPrefs()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush();
        }

        internal static void Flush()
        {
            lock (s_lock)
            {
                if (!s_dirty || s_values == null) return;
                try { Write(); }
                catch (Exception e) { Console.WriteLine("Warning: PlayerPrefs not written: " + e.Message); }
            }
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, Entry> Values
        {
            get
            {
                if (s_values == null) Reload();
                return s_values;
            }
        }

        // reads the file of the current persistentDataPath (changes not yet written are dropped)
        internal static void Reload()
        {
            lock (s_lock)
            {
                s_dirty = false;
                s_values = new Dictionary<string, Entry>();
                try
                {
                    if (File.Exists(FilePath))
                        s_values = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, Entry>();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Warning: PlayerPrefs file unreadable, starting empty: " + e.Message);
                }
            }
        }

        static void Set(string key, string type, string value)
        {
            lock (s_lock)
            {
                Values[key] = new Entry { t = type, v = value };
                s_dirty = true;
            }
        }

        static bool TryGet(string key, string type, out string value)
        {
            lock (s_lock)
            {
                if (key != null && Values.TryGetValue(key, out var e) && e.t == type) { value = e.v; return true; }
                value = null;
                return false;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(Values));
            File.Move(tmp, FilePath, true);
            s_dirty = false;
        }

        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "string", value ?? "");

        public static int GetInt(string key, int defaultValue) => TryGet(key, "int", out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        /// <summary>
        /// This stub has no SetFloat, so a stored value comes back only from a "float" entry
        /// already in the file, while Unity's SetFloat writes one.
        /// </summary>
        public static float GetFloat(string key, float defaultValue) => TryGet(key, "float", out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => TryGet(key, "string", out var v) ? v : defaultValue;

        public static bool HasKey(string key)
        {
            lock (s_lock) return key != null && Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (s_lock)
            {
                if (key != null && Values.Remove(key)) s_dirty = true;
            }
        }

        public static void DeleteAll()
        {
            lock (s_lock)
            {
                Values.Clear();
                s_dirty = true;
            }
        }

        public static void Save()
        {
            lock (s_lock) Write();
        }
    }
}
