// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions and SendMessage dispatch.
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

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Done from the start unless code sets it otherwise, so yielding a new one waits a single
        /// frame, where Unity's stays unfinished until its work ends.
        /// </summary>
        internal bool m_isDone = true;
        public bool isDone => m_isDone;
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
                if (y is IEnumerator nested)
                {
                    c.m_stack.Push(nested);
                    continue;
                }
                SetWait(c, y);
                s_all.Remove(c);	// coroutines due in the same frame resume in the order they yielded, as the engine's delayed calls do
                s_all.Add(c);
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

        internal static void StopByName(MonoBehaviour owner, string name)
        {
            if (owner.m_coroutines.Count == 0) return;
            foreach (var c in owner.m_coroutines.ToArray())
                if (!c.m_done && c.m_methodName == name) Finish(c);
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
