// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy, local/world position, rotation, scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        [NonSerialized] internal Vector3 m_localPosition = Vector3.zero;
        [NonSerialized] internal Quaternion m_localRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) && ReferenceEquals(m_parent, null)) return;
            if (!ReferenceEquals(p, null) && ReferenceEquals(p, m_parent)) return;
            if (!ReferenceEquals(p, null) && p.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of '" + name + "' to one of its own children.");
                return;
            }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            Engine.ChangeHierarchy(gameObject, () =>
            {
                if (!ReferenceEquals(m_parent, null)) m_parent.m_children.Remove(this);
                m_parent = p;
                if (!ReferenceEquals(p, null))
                {
                    p.m_children.Add(this);
                    if (p.gameObject.m_isAsset) Engine.MarkAsset(gameObject);
                }
            });
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                Vector3 ps = ReferenceEquals(m_parent, null) ? Vector3.one : m_parent.lossyScale;
                // The kept world scale is divided axis by axis by the new parent's lossy scale,
                // ignoring rotation, which Unity does not.
                m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
        }

        static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? a : a / b;

        public int childCount => m_children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_children.Count; i++) yield return m_children[i];
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; !ReferenceEquals(t, null); t = t.m_parent)
                if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                if (part == "..") { cur = cur.m_parent; if (ReferenceEquals(cur, null)) return null; continue; }
                Transform next = null;
                foreach (var c in cur.m_children)
                    if (!IsNull(c) && c.gameObject.m_objectName == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public Transform FindChild(string n) => Find(n);

        // ---- local values ----

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

        // ---- world values ----

        public Vector3 position
        {
            get => ReferenceEquals(m_parent, null) ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = ReferenceEquals(m_parent, null) ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => ReferenceEquals(m_parent, null) ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = ReferenceEquals(m_parent, null) ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        /// <summary>
        /// This is the product of the local scales up the chain, axis by axis, ignoring rotation,
        /// unlike Unity, whose lossyScale comes from the world matrix and shows skew under rotated,
        /// non-uniformly scaled parents.
        /// </summary>
        public Vector3 lossyScale => ReferenceEquals(m_parent, null) ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
            return ReferenceEquals(m_parent, null) ? v : m_parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = ReferenceEquals(m_parent, null) ? p : m_parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_localRotation) * (v - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }
}
