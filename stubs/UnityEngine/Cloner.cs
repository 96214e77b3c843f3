// Stand-in for the Unity engine (UnityEngine): Instantiate's copy of objects and hierarchies.
// Follows Unity's serialization rules: public or [SerializeField] fields of serializable types are copied
// (arrays, Lists and [Serializable] classes by value), references into the cloned hierarchy are remapped.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly Assembly s_engine = typeof(Object).Assembly;
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.s_buildDepth++;
            try
            {
                root = BuildTree(srcGo, map);
                root.m_objectName = srcGo.m_objectName + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform))
                        CopyFields(sc, (Component)pair.Value, map);
                var t = root.transform;
                if (placed)
                {
                    t.m_localPosition = position;
                    t.m_localRotation = rotation;
                }
                else
                {
                    t.m_localPosition = srcGo.transform.position;
                    t.m_localRotation = srcGo.transform.rotation;
                }
            }
            finally
            {
                Engine.s_buildDepth--;
            }
            if (!ReferenceEquals(parent, null))
            {
                var t = root.transform;
                if (placed) t.SetParent(parent, true);
                else
                {
                    Vector3 lp = srcGo.transform.m_localPosition; Quaternion lr = srcGo.transform.m_localRotation;
                    t.SetParent(parent, false);
                    t.m_localPosition = lp;
                    t.m_localRotation = lr;
                }
            }
            if (Engine.BuildingAssets) Engine.MarkAsset(root);
            Engine.Activate(root);
            return map[original];
        }

        static GameObject BuildTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_objectName);
            go.m_isAsset = false;
            go.m_activeSelf = src.m_activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            go.isStatic = src.isStatic;
            map[src] = go;
            var st = src.transform;
            var t = go.transform;
            map[st] = t;
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.Attach(go, nc);
                map[c] = nc;
            }
            foreach (var child in st.m_children)
            {
                if (child.m_destroyed) continue;
                var ng = BuildTree(child.gameObject, map);
                ng.transform.m_parent = t;
                t.m_children.Add(ng.transform);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            Object copy;
            try { copy = (Object)Activator.CreateInstance(original.GetType(), true); }
            catch (MissingMethodException) { copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType()); }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyFields(original, copy, map);
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                object v = f.GetValue(src);
                if (TryCopyValue(v, f.FieldType, map, depth, out object nv)) f.SetValue(dst, nv);
            }
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            return s_fields.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                {
                    bool engineType = k.Assembly == s_engine;
                    foreach (var f in k.GetFields(Flags))
                    {
                        if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (f.IsDefined(typeof(CompilerGeneratedAttribute), false) && !engineType) continue;
                        if (engineType) { if (f.IsInitOnly) continue; list.Add(f); continue; }
                        if (f.IsInitOnly) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsSerializableType(f.FieldType, 0)) continue;
                        list.Add(f);
                    }
                }
                return list.ToArray();
            });
        }

        static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 2) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == s_engine && t.IsValueType) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = t.GetGenericArguments()[0];
                return !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && !e.IsArray && IsSerializableType(e, depth + 1);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object) || t.IsGenericType) return false;
            return IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        static bool TryCopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null stays null here, even for a [Serializable] class field, which Unity's
            // serializer fills with a new instance instead.
            if (v == null) return true;
            if (v is Object o)
            {
                result = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (t.IsValueType) return true;
            if (depth >= MaxDepth) { result = null; return true; }
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (TryCopyValue(arr.GetValue(i), t.GetElementType(), map, depth + 1, out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                var et = t.GetGenericArguments()[0];
                foreach (var item in src)
                    nl.Add(TryCopyValue(item, et, map, depth + 1, out var e) ? e : null);
                result = nl;
                return true;
            }
            if (IsSerializableClass(t) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
                CopyFields(v, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
