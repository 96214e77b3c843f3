// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object ("destroyed == null").
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_nextId;

        [NonSerialized] internal readonly int m_instanceId = Interlocked.Increment(ref s_nextId);
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] internal bool m_destroyQueued;
        [NonSerialized] string m_name = "";

        public string name
        {
            // Name stays readable and writable here after the object is destroyed, whereas Unity
            // throws MissingReferenceException when a destroyed object's name is used.
            get
            {
                if (this is Component c && !ReferenceEquals(c.m_gameObject, null)) return c.m_gameObject.m_objectName;
                return m_name;
            }
            set
            {
                if (this is Component c && !ReferenceEquals(c.m_gameObject, null)) c.m_gameObject.m_objectName = value;
                else m_name = value;
            }
        }

        internal string m_objectName { get => m_name; set => m_name = value ?? ""; }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

        // Unity throws this when engine members of a destroyed object are used
        internal void ThrowIfDestroyed()
        {
            if (m_destroyed)
                throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.\n"
                    + "Your script should either check if it is null or you should not destroy the object.");
        }

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            if (other == null) return IsNull(this);
            return false;
        }

        public override int GetHashCode() => m_instanceId;

        public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

        // ---- destruction ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so anything can be
        /// destroyed; Unity refuses to destroy an asset unless the argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        // ---- cloning ----

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, null, false, default, default);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        // ---- finding ----

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (var c in go.m_components)
                    if (!IsNull(c) && type.IsInstanceOfType(c)) found.Add(c);
            }
            Array arr = Array.CreateInstance(type.IsSubclassOf(typeof(Object)) || type == typeof(Object) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            var all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }
}
