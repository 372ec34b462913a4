// Stand-in for the engine's MonoBehaviour: lifecycle messages found by name, coroutines and
// Invoke, all run by Engine's frame loop on game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_enabledCalled;
        internal bool m_started;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { throw new ArgumentNullException(nameof(routine)); }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Lifecycle.Find(GetType(), methodName, value == null ? 0 : 1);
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            // An inactive object gives null here with no error, unlike the engine, which logs the
            // same error as the IEnumerator overload. A method name that is not found throws on
            // the call above, where the engine logs an error instead.
            if (!gameObject.activeInHierarchy) { return null; }
            return Scheduler.Start(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, routine); }
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, methodName); }
        public void StopAllCoroutines() { Scheduler.StopAll(this); }

        public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Scheduler.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Finds and calls the engine's messages on behaviours, by name, public or not.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (!s_methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && (m.GetParameters().Length == argCount || (argCount == 1 && m.GetParameters().Length == 0)));
                }
                s_methods[key] = method;
            }
            return method;
        }

        internal static bool Live(GameObject go)
        {
            return go != null && !go.m_destroyed && go.scene != null && go.scene.isLoaded && go.activeInHierarchy;
        }

        /// <summary>Calls a message; a thrown exception is logged as the engine does.</summary>
        internal static bool Call(Object target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, value == null ? 0 : 1);
            if (m == null) { return false; }
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                {
                    Scheduler.Start(mb, routine, name);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && Live(c.gameObject)) { Wake(mb); }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.m_enabledCalled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_enabledCalled = true;
                Call(mb, "OnEnable", null);
                if (!mb.m_started && !s_pendingStart.Contains(mb)) { s_pendingStart.Add(mb); }
            }
        }

        internal static void Activated(GameObject go)
        {
            if (!Live(go)) { return; }
            foreach (Component c in go.m_components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed && go.activeInHierarchy) { Wake(mb); }
            }
            foreach (Transform child in go.transform.m_children.ToList())
            {
                if (child.gameObject.m_activeSelf) { Activated(child.gameObject); }
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Component c in go.m_components.ToList())
            {
                if (c is MonoBehaviour mb && mb.m_enabledCalled) { Disable(mb); }
                if (c is MonoBehaviour b) { Scheduler.StopAll(b); }
            }
            foreach (Transform child in go.transform.m_children.ToList())
            {
                if (child.gameObject.m_activeSelf) { Deactivated(child.gameObject); }
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            mb.m_enabledCalled = false;
            Call(mb, "OnDisable", null);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!Live(mb.gameObject)) { return; }
            if (mb.enabled) { Wake(mb); }
            else if (mb.m_enabledCalled) { Disable(mb); }
        }
    }
}
