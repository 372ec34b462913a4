// Stand-in for the engine's coroutine and Invoke machinery, and its yield instructions; each runs on
// game time, one frame at a time, on the game thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal IEnumerator m_root;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitingOn;
        internal float m_resumeAt;
        internal bool m_done;
        internal int m_frame;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_until;
        public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// This jumps from 0 to 1, unlike the engine, which reports progress in between and holds a
        /// scene load at 0.9 while activation is not allowed.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    internal static class Scheduler
    {
        private class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Repeat;
        }

        private static readonly List<Coroutine> s_running = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();

        internal static void Reset()
        {
            s_running.Clear();
            s_invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            co.m_stack.Push(routine);
            s_running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, object handle)
        {
            foreach (Coroutine co in s_running.ToList())
            {
                if (co.m_owner == owner && (co == handle || co.m_root == handle || (handle is string n && co.m_methodName == n)))
                {
                    Finish(co);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_running.Where(c => ReferenceEquals(c.m_owner, owner)).ToList()) { Finish(co); }
        }

        private static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_running.Remove(co);
        }

        /// <summary>Runs the coroutine until it yields something to wait for.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) { Finish(co); return; }
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_waitingOn = current;
                if (current is WaitForSeconds wait) { co.m_resumeAt = Time.time + wait.m_seconds; }
                co.m_waitingOn = current ?? s_nextFrame;
                co.m_frame = Time.frameCount;
                return;
            }
        }

        private static readonly object s_nextFrame = new object();

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_waitingOn;
            if (endOfFrame) { return w is WaitForEndOfFrame; }
            if (w is WaitForEndOfFrame) { return false; }
            if (co.m_frame == Time.frameCount) { return false; }
            if (w is WaitForSeconds) { return Time.time >= co.m_resumeAt - 0.0001f; }
            if (w is Coroutine other) { return other.m_done; }
            if (w is AsyncOperation op) { return op.isDone; }
            if (w is CustomYieldInstruction custom) { return !custom.keepWaiting; }
            // WaitForFixedUpdate, like null, resumes on the next frame here, unlike the engine,
            // which resumes it after the next physics step.
            return true;
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_running.ToList())
            {
                if (co.m_done || !Ready(co, endOfFrame)) { continue; }
                co.m_waitingOn = null;
                Advance(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_invokes.Add(new PendingInvoke { Owner = owner, Method = method, At = Time.time + Math.Max(0f, time), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Any(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        internal static void RunInvokes()
        {
            foreach (PendingInvoke i in s_invokes.ToList())
            {
                if (!s_invokes.Contains(i) || Time.time < i.At - 0.0001f) { continue; }
                if (i.Owner.m_destroyed) { s_invokes.Remove(i); continue; }
                if (i.Repeat > 0) { i.At += i.Repeat; } else { s_invokes.Remove(i); }
                Lifecycle.Call(i.Owner, i.Method, null);
            }
        }
    }
}
