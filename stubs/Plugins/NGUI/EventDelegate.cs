// Stand-in for NGUI: EventDelegate (a callback or a target+method name, and the list helpers).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    // like NGUI, only the target and method name are serialized: a clone of a prefab keeps the
    // delegates wired to MonoBehaviours (remapped to the clone), closures are not copied
    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    Callback mCallback;

    /// <summary>Removed from its list after it runs once (EventDelegate.Execute).</summary>
    public bool oneShot;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public bool isValid
    {
        get
        {
            if (mCallback != null) return true;
            return (object)mTarget != null && mTarget != null && !string.IsNullOrEmpty(mMethodName);
        }
    }

    public void Set(Callback call)
    {
        mCallback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        mTarget = target;
        mMethodName = methodName;
    }

    /// <summary>Runs the callback, or the target's method of that name (public or not) via reflection.</summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if ((object)mTarget == null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;

        MethodInfo method = FindMethod(mTarget.GetType(), mMethodName);
        if (method == null)
        {
            Debug.LogError("EventDelegate: could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        ParameterInfo[] ps = method.GetParameters();
        object[] args = null;
        if (ps.Length > 0)
        {
            args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                // Each argument is its declared default value, or zero or null for its type; NGUI
                // itself passes the values held in the delegate's parameters instead.
                args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (t.IsValueType ? Activator.CreateInstance(t) : null);
            }
        }
        try
        {
            method.Invoke(mTarget, args);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    static MethodInfo FindMethod(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo best = null;
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                if (best == null || m.GetParameters().Length < best.GetParameters().Length) best = m;
            }
            if (best != null) return best;
        }
        return null;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback cb)
        {
            if (mCallback != null) return mCallback.Equals(cb);
            return (object)mTarget == cb.Target && mMethodName == cb.Method.Name;
        }
        if (obj is EventDelegate del)
        {
            if (ReferenceEquals(del, this)) return true;
            if (mCallback != null || del.mCallback != null) return mCallback != null && mCallback.Equals(del.mCallback);
            return (object)mTarget == (object)del.mTarget && mMethodName == del.mMethodName;
        }
        return false;
    }

    public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

    public override string ToString()
    {
        if (mCallback != null && (object)mTarget == null) return "[delegate]";
        return ((object)mTarget != null ? mTarget.GetType().Name : "[null]") + "/" + mMethodName;
    }

    // ---- list helpers ----

    /// <summary>Runs every delegate of the list in order; one-shot ones are removed after running.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                del.Execute();
                // the list may have been changed by the delegate itself
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
        return false;
    }

    /// <summary>Replaces the list's contents with this callback.</summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    /// <summary>Replaces the list's contents with this delegate.</summary>
    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    /// <summary>Appends the callback unless an equal one is already in the list.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate existing in list)
            if (existing != null && existing.Equals(callback)) return existing;
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        foreach (EventDelegate existing in list)
            if (existing != null && existing.Equals(ev)) return;
        // This stub adds ev itself and overwrites its oneShot; NGUI adds a new copy of a
        // target-and-method delegate and leaves ev unchanged.
        ev.oneShot = oneShot;
        list.Add(ev);
    }
}
