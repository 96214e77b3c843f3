// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (life cycle, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // life-cycle state kept by the engine (not copied by Instantiate)
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_started;
        [NonSerialized] internal bool m_enableCalled;
        [NonSerialized] internal bool m_destroyCalled;
        [NonSerialized] internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Reflect.FindMethod(GetType(), methodName, value != null ? 1 : 0)
                ?? Reflect.FindMethod(GetType(), methodName, value != null ? 0 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : Array.Empty<object>();
            var routine = (IEnumerator)Reflect.Invoke(m, this, args);
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) => Coroutines.StopByName(this, methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }
}
