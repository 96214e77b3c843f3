// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions, Invoke and SendMessage dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone = true;
        public bool isDone => m_isDone;
        public float progress => m_isDone ? 1f : 0f;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_resumeFrame;
        internal float m_resumeTime;
        internal bool m_endOfFrame;
        internal Func<bool> m_waitUntil;
        internal WWW m_waitWWW;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_all = new List<Coroutine>();
        static bool s_inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (Object.IsNull(owner) || Object.IsNull(owner.m_gameObject) || !owner.m_gameObject.activeInHierarchy)
            {
                string n = ReferenceEquals(owner, null) || ReferenceEquals(owner.m_gameObject, null) ? "" : owner.m_gameObject.m_objectName;
                Debug.LogError("Coroutine couldn't be started because the the game object '" + n + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            c.m_stack.Push(routine);
            s_all.Add(c);
            owner.m_coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.m_waitUntil = null;
            c.m_waitWWW = null;
            c.m_endOfFrame = false;
            c.m_resumeTime = 0f;
            c.m_resumeFrame = 0;
            while (!c.m_done)
            {
                var top = c.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_owner);
                    Finish(c);
                    return;
                }
                if (c.m_done) return;
                if (!moved)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    c.m_stack.Push(nested);
                    continue;
                }
                SetWait(c, y);
                return;
            }
        }

        static void SetWait(Coroutine c, object y)
        {
            int next = Time.frameCount + 1;
            switch (y)
            {
                case null:
                    c.m_resumeFrame = next;
                    break;
                case WaitForSeconds w:
                    c.m_resumeFrame = next;
                    c.m_resumeTime = Time.time + w.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    c.m_endOfFrame = true;
                    c.m_resumeFrame = s_inEndOfFrame ? next : Time.frameCount;
                    break;
                case Coroutine other:
                    c.m_resumeFrame = next;
                    c.m_waitUntil = () => other.m_done;
                    break;
                case CustomYieldInstruction cy:
                    c.m_resumeFrame = next;
                    c.m_waitUntil = () => !cy.keepWaiting;
                    break;
                case AsyncOperation op:
                    c.m_resumeFrame = next;
                    c.m_waitUntil = () => op.isDone;
                    break;
                case WWW www:
                    c.m_resumeFrame = next;
                    c.m_waitWWW = www;
                    c.m_waitUntil = () => www.isDone;
                    break;
                default:
                    c.m_resumeFrame = next;
                    break;
            }
        }

        static void Finish(Coroutine c)
        {
            if (!c.m_done && !ReferenceEquals(c.m_owner, null)) c.m_owner.m_coroutines.Remove(c);
            c.m_done = true;
            c.m_stack.Clear();
            c.m_waitUntil = null;
            c.m_waitWWW = null;
        }

        internal static void Run(bool endOfFrame)
        {
            s_inEndOfFrame = endOfFrame;
            try
            {
                foreach (var c in s_all.ToArray())
                {
                    if (c.m_done) continue;
                    var owner = c.m_owner;
                    if (Object.IsNull(owner) || Object.IsNull(owner.m_gameObject) || !owner.m_gameObject.activeInHierarchy) { Finish(c); continue; }
                    if (c.m_endOfFrame != endOfFrame) continue;
                    if (Time.frameCount < c.m_resumeFrame || Time.time < c.m_resumeTime) continue;
                    bool ready;
                    try { ready = c.m_waitUntil == null || c.m_waitUntil(); }
                    catch (Exception e) { Debug.LogException(e, owner); Finish(c); continue; }
                    if (!ready) continue;
                    Step(c);
                }
            }
            finally
            {
                s_inEndOfFrame = false;
            }
            s_all.RemoveAll(c => c.m_done);
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null) Finish(c);
        }

        internal static void StopByName(MonoBehaviour owner, string name)
        {
            if (owner.m_coroutines.Count == 0) return;
            foreach (var c in owner.m_coroutines.ToArray())
                if (!c.m_done && c.m_methodName == name) Finish(c);
        }

        internal static void StopByRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.m_coroutines.Count == 0) return;
            foreach (var c in owner.m_coroutines.ToArray())
                if (!c.m_done && ReferenceEquals(c.m_root, routine)) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (owner.m_coroutines.Count == 0) return;
            foreach (var c in owner.m_coroutines.ToArray()) Finish(c);
        }

        internal static void Clear()
        {
            foreach (var c in s_all) Finish(c);
            s_all.Clear();
        }
    }

    internal static class Invoker
    {
        sealed class Entry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float rate;
            public int addedFrame;
        }

        static readonly List<Entry> s_entries = new List<Entry>();

        internal static void Add(MonoBehaviour mb, string method, float time, float rate)
        {
            s_entries.Add(new Entry { target = mb, method = method, time = Time.time + time, rate = rate, addedFrame = Time.frameCount });
        }

        internal static void Cancel(MonoBehaviour mb, string method)
        {
            if (s_entries.Count == 0) return;
            s_entries.RemoveAll(e => ReferenceEquals(e.target, mb) && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return s_entries.Exists(e => ReferenceEquals(e.target, mb) && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (var e in s_entries.ToArray())
            {
                if (!s_entries.Contains(e)) continue;
                if (Object.IsNull(e.target)) { s_entries.Remove(e); continue; }
                if (Time.frameCount <= e.addedFrame || Time.time < e.time) continue;
                if (e.rate > 0f) e.time += e.rate;
                else s_entries.Remove(e);
                if (!e.target.m_gameObject.activeInHierarchy) continue;
                MethodInfo m = Reflect.FindMethod(e.target.GetType(), e.method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                try
                {
                    object r = Reflect.Invoke(m, e.target, Array.Empty<object>());
                    if (r is IEnumerator routine) Coroutines.Start(e.target, routine, e.method);
                }
                catch (Exception ex) { Debug.LogException(ex, e.target); }
            }
        }

        internal static void Clear() => s_entries.Clear();
    }

    internal static class Messages
    {
        // Calls methodName on every MonoBehaviour of the object; true if any had it.
        internal static bool Send(GameObject go, string methodName, object value)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                MethodInfo m = null;
                object[] args = null;
                var m1 = Reflect.FindMethod(mb.GetType(), methodName, 1);
                if (m1 != null)
                {
                    var pt = m1.GetParameters()[0].ParameterType;
                    if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))
                    {
                        m = m1;
                        args = new[] { value };
                    }
                }
                if (m == null)
                {
                    m = Reflect.FindMethod(mb.GetType(), methodName, 0);
                    args = Array.Empty<object>();
                }
                if (m == null) continue;
                received = true;
                try
                {
                    object r = Reflect.Invoke(m, mb, args);
                    if (r is IEnumerator routine && mb.m_gameObject.activeInHierarchy) Coroutines.Start(mb, routine, null);
                }
                catch (Exception e) { Debug.LogException(e, mb); }
            }
            return received;
        }
    }
}
