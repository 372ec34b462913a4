// Stand-in for UniRx's main-thread dispatcher and scheduler: timed and per-frame work run on the
// engine's frame event with game time, and a hidden behaviour that runs coroutines for observables.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>The hidden runner of coroutines started by observables (one, kept across scenes).</summary>
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
    }

    internal static class FrameClock
    {
        private const float Eps = 0.0001f;

        private sealed class Entry : IDisposable
        {
            public int Frame;
            public Func<bool> Poll;
            public bool Disposed;

            public void Dispose()
            {
                Disposed = true;
            }
        }

        private static readonly List<Entry> s_entries = new List<Entry>();
        private static int s_lastFrame;
        private static MainThreadDispatcher s_runner;

        /// <summary>Calls poll once a frame, from the next frame on, until it returns false or the handle is
        /// disposed; first entries run before the others each frame.</summary>
        internal static IDisposable EachFrame(Func<bool> poll, bool first = false)
        {
            Ensure();
            var entry = new Entry { Frame = Time.frameCount, Poll = poll };
            s_entries.Insert(first ? 0 : s_entries.Count, entry);
            return entry;
        }

        /// <summary>Runs the action once, on the first later frame when the given game time has passed.</summary>
        internal static IDisposable After(TimeSpan delay, Action action)
        {
            float due = Time.time + Seconds(delay);
            return EachFrame(() =>
            {
                if (Time.time < due - Eps) { return true; }
                action();
                return false;
            });
        }

        /// <summary>Runs the action on the first later frame when the game time has reached due, and then
        /// every period after it; the action gets the count of earlier runs.</summary>
        internal static IDisposable Periodic(TimeSpan dueTime, TimeSpan period, Action<long> action)
        {
            double due = Time.time + Seconds(dueTime);
            double step = Math.Max(Seconds(period), 0f);
            long count = 0;
            return EachFrame(() =>
            {
                if (Time.time < due - Eps) { return true; }
                due += step;
                action(count++);
                return true;
            });
        }

        internal static float Seconds(TimeSpan span)
        {
            return Math.Max(0f, (float)span.TotalSeconds);
        }

        internal static MainThreadDispatcher Runner
        {
            get
            {
                Ensure();
                if (s_runner == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    s_runner = go.AddComponent<MainThreadDispatcher>();
                }
                return s_runner;
            }
        }

        /// <summary>Forgets all timers, the runner and the message broker's subscriptions (a new run).</summary>
        internal static void Reset()
        {
            foreach (Entry entry in s_entries) { entry.Disposed = true; }
            s_entries.Clear();
            s_runner = null;
            MessageBroker.ResetDefault();
            s_lastFrame = Time.frameCount;
        }

        internal static void Ensure()
        {
            // The frame count only goes back when the engine was reset for a new run.
            if (Time.frameCount < s_lastFrame) { Reset(); }
            s_lastFrame = Time.frameCount;
            Engine.Frame -= Tick;
            Engine.Frame += Tick;
        }

        private static void Tick()
        {
            if (Time.frameCount < s_lastFrame) { Reset(); }
            s_lastFrame = Time.frameCount;
            foreach (Entry entry in s_entries.ToArray())
            {
                if (entry.Disposed) { s_entries.Remove(entry); continue; }
                if (entry.Frame >= Time.frameCount) { continue; }
                bool keep;
                try
                {
                    keep = entry.Poll();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    keep = false;
                }
                if (!keep)
                {
                    entry.Disposed = true;
                    s_entries.Remove(entry);
                }
            }
        }
    }
}
