// Stand-in for the Unity engine (UnityEngine): reflection helpers used to call script methods by name.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Reflect
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_methods = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
        static readonly ConcurrentDictionary<string, Type> s_types = new ConcurrentDictionary<string, Type>();

        // Finds an instance method by name with the given parameter count, most derived first, private ones included.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            return s_methods.GetOrAdd((type, name, paramCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var m in t.GetMethods(Flags))
                        if (m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length == key.Item3)
                            return m;
                return null;
            });
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // Calls a message method (Awake, Update, ...) if the type has one; logs exceptions as Unity does.
        internal static object CallMessage(object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m == null) return null;
            try
            {
                return Invoke(m, target, Array.Empty<object>());
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
                return null;
            }
        }

        internal static Type FindComponentType(string className)
        {
            if (string.IsNullOrEmpty(className)) return null;
            if (s_types.TryGetValue(className, out var cached)) return cached;
            Type found = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                {
                    if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) continue;
                    if (t.FullName == className || t.Name == className) { found = t; break; }
                }
                if (found != null) break;
            }
            if (found != null) s_types[className] = found;
            return found;
        }
    }
}
