// Stand-in for the Unity engine (UnityEngine): Component and Behaviour.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject { get { ThrowIfDestroyed(); return m_gameObject; } }

        public Transform transform { get { ThrowIfDestroyed(); return ReferenceEquals(m_gameObject, null) ? null : m_gameObject.m_transform; } }

        // Unity 4-era shortcut properties
        public Renderer renderer => gameObject.GetComponent<Renderer>();
        public Collider collider => gameObject.GetColliderOrStandIn();

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>
    /// Has only enabled; Unity's Behaviour also offers isActiveAndEnabled.
    /// </summary>
    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Engine.OnEnabledChanged(this);
            }
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }
}
