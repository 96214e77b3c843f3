// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal bool m_isAsset;
        [NonSerialized] internal Collider m_standInCollider;
        [NonSerialized] internal readonly Transform m_transform;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            m_objectName = name ?? "";
            m_isAsset = Engine.BuildingAssets;
            m_transform = new Transform();
            Engine.Attach(this, m_transform);
            Engine.Register(this);
            if (components != null)
                foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { ThrowIfDestroyed(); return m_transform; } }
        public GameObject gameObject => this;

        /// <summary>
        /// Any integer is kept here; Unity accepts only layers 0 to 31 and reports an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any tag string is accepted here, and null becomes "Untagged"; Unity throws when the tag
        /// is not defined in the project.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed) return false;
                for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            ThrowIfDestroyed();
            if (m_activeSelf == value) return;
            Engine.ChangeHierarchy(this, () => m_activeSelf = value);
        }

        public bool isStatic { get; set; }

        public Collider collider => GetColliderOrStandIn();

        internal Collider GetColliderOrStandIn()
        {
            var c = GetComponent<Collider>();
            if (c != null) return c;
            if (ReferenceEquals(m_standInCollider, null))
                m_standInCollider = new Collider { m_gameObject = this };
            return m_standInCollider;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            ThrowIfDestroyed();
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent asking for invalid type '" + componentType + "'");
                return null;
            }
            if (componentType == typeof(Transform)) return m_transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Engine.Attach(this, c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public Component AddComponent(string className)
        {
            Type t = Reflect.FindComponentType(className);
            if (t == null)
            {
                Debug.LogError("AddComponent: script '" + className + "' could not be found.");
                return null;
            }
            return AddComponent(t);
        }

        public T GetComponent<T>()
        {
            ThrowIfDestroyed();
            foreach (var c in m_components)
                if (c is T t && !IsNull(c)) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            ThrowIfDestroyed();
            foreach (var c in m_components)
                if (type.IsInstanceOfType(c) && !IsNull(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            ThrowIfDestroyed();
            results.Clear();
            foreach (var c in m_components)
                if (c is T t && !IsNull(c)) results.Add(t);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Subtree(includeInactive))
            {
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var go in Subtree(includeInactive))
                foreach (var c in go.m_components)
                    if (c is T t && !IsNull(c)) list.Add(t);
            return list.ToArray();
        }

        // depth-first, this object first
        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (m_destroyed) yield break;
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(m_transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                var go = t.m_gameObject;
                if (IsNull(go)) continue;
                if (!includeInactive && !go.m_activeSelf) continue;
                yield return go;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }

        // ---- messages ----

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            var all = Engine.AllObjects;
            for (int i = 0; i < all.Count; i++)
            {
                var go = all[i];
                if (go.m_destroyed || go.m_isAsset || go.m_objectName != first) continue;
                if (rooted && !ReferenceEquals(go.m_transform.m_parent, null)) continue;
                if (!go.activeInHierarchy) continue;
                if (rest == null) return go;
                var t = go.m_transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
