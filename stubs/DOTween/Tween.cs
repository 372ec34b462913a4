// Stand-in for DOTween (the tweening library): tweens, tweeners and sequences that advance once a
// frame with the engine's game time, with easing, delay, loops, callbacks and kill.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    /// <summary>The tween manager: every running root tween is advanced on the engine's frame event.</summary>
    public static class DOTween
    {
        internal const float Eps = 0.0001f;

        private static readonly List<Tween> s_active = new List<Tween>();
        private static int s_lastFrame;

        public static void Init()
        {
            Hook();
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        /// <summary>Kills the running tweens of the given target; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) { return 0; }
            int count = 0;
            foreach (Tween t in s_active.ToArray())
            {
                // Only the target is matched in this stub. DOTween also kills the tweens whose id
                // equals the argument.
                if (t.m_killed || !ReferenceEquals(t.m_target, targetOrId)) { continue; }
                t.Kill(complete);
                count++;
            }
            return count;
        }

        /// <summary>Drops every tween without callbacks (a fresh start).</summary>
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored in this stub. In DOTween, true also destroys
            // DOTween's own object and resets its initialisation and settings.
            foreach (Tween t in s_active.ToArray()) { t.KillInternal(); }
            s_active.Clear();
        }

        internal static void Add(Tween t)
        {
            Hook();
            s_active.Add(t);
        }

        internal static void Remove(Tween t)
        {
            s_active.Remove(t);
        }

        private static void Hook()
        {
            CheckReset();
            Engine.Frame -= Update;
            Engine.Frame += Update;
        }

        private static void CheckReset()
        {
            // The frame count only goes back when the engine was reset for a new run.
            if (Time.frameCount < s_lastFrame) { Clear(); }
            s_lastFrame = Time.frameCount;
        }

        private static void Update()
        {
            CheckReset();
            foreach (Tween t in s_active.ToArray())
            {
                if (t.m_killed || t.m_parent != null) { continue; }
                if (t.TargetDestroyed) { t.KillInternal(); continue; }
                if (!t.m_playing) { continue; }
                t.Advance(t.m_independent ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        internal static void Safe(TweenCallback callback)
        {
            if (callback == null) { return; }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tween
    {
        internal object m_target;
        internal Sequence m_parent;
        internal float m_delay;
        internal int m_loops = 1;
        internal LoopType m_loopType = LoopType.Restart;
        internal Ease m_ease = Ease.OutQuad;
        internal bool m_independent;
        internal TweenCallback m_onComplete;
        internal bool m_playing = true;
        internal bool m_started;
        internal bool m_complete;
        internal bool m_killed;
        private double m_elapsed;

        /// <summary>The length of one loop, without the delay.</summary>
        internal abstract float LoopDuration { get; }

        /// <summary>The length of all loops (one loop when they are infinite).</summary>
        internal float FullDuration { get { return m_loops < 0 ? LoopDuration : LoopDuration * m_loops; } }

        internal bool TargetDestroyed { get { return m_target is UnityEngine.Object o && o == null; } }

        /// <summary>Captures the start values (once, when the tween first plays after its delay).</summary>
        internal abstract void Startup();

        /// <summary>Shows the state at a position inside the given loop.</summary>
        internal abstract void Render(int loop, float position, bool fireCallbacks);

        /// <summary>Goes to a time after the delay; returns true once the last loop has ended.</summary>
        internal bool Goto(double time, bool fireCallbacks)
        {
            if (!m_started)
            {
                m_started = true;
                Startup();
            }
            float d = LoopDuration;
            bool end = m_loops >= 0 && time >= d * m_loops - DOTween.Eps;
            int loop;
            float position;
            if (end)
            {
                loop = Math.Max(m_loops - 1, 0);
                position = d;
            }
            else if (d <= 0f)
            {
                loop = 0;
                position = 0f;
            }
            else
            {
                loop = (int)Math.Floor(time / d);
                position = Math.Min(d, (float)(time - loop * (double)d));
            }
            Render(loop, position, fireCallbacks);
            return end;
        }

        /// <summary>One frame of a root tween.</summary>
        internal void Advance(float dt)
        {
            m_elapsed += dt;
            if (m_elapsed < m_delay - DOTween.Eps) { return; }
            if (Goto(Math.Max(0.0, m_elapsed - m_delay), true))
            {
                m_complete = true;
                DOTween.Safe(m_onComplete);
                KillInternal();
            }
        }

        /// <summary>Sends the tween to its end and calls OnComplete (no effect with infinite loops).</summary>
        internal void Complete()
        {
            if (m_complete || m_killed || m_loops < 0) { return; }
            Goto(FullDuration, false);
            m_complete = true;
            DOTween.Safe(m_onComplete);
        }

        internal void Kill(bool complete)
        {
            // Nested tweens are controlled by their sequence.
            if (m_killed || m_parent != null) { return; }
            if (complete) { Complete(); }
            KillInternal();
        }

        internal virtual void KillInternal()
        {
            m_killed = true;
            m_playing = false;
            if (m_parent == null) { DOTween.Remove(this); }
        }
    }

    /// <summary>A tween of one value of one target.</summary>
    public class Tweener : Tween
    {
        internal readonly float m_duration;
        internal Action m_startup;
        internal Action<float> m_apply;
        internal Action m_from;

        internal Tweener(object target, float duration)
        {
            m_target = target;
            m_duration = Math.Max(0f, duration);
        }

        internal override float LoopDuration { get { return m_duration; } }

        internal override void Startup()
        {
            m_startup?.Invoke();
        }

        internal override void Render(int loop, float position, bool fireCallbacks)
        {
            if (TargetDestroyed) { return; }
            bool backwards = m_loopType == LoopType.Yoyo && loop % 2 == 1;
            float t = m_duration > 0f ? Mathf.Clamp01(position / m_duration) : 1f;
            m_apply(Easing.Evaluate(m_ease, backwards ? 1f - t : t));
        }

        /// <summary>Makes the given end value the start: the target jumps there now and tweens back.</summary>
        internal void DoFrom()
        {
            if (m_started || m_from == null) { return; }
            m_from();
            m_started = true;
        }

        /// <summary>A tweener of a value read and written through the given delegates.</summary>
        internal static Tweener Create<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var tweener = new Tweener(target, duration);
            T start = default(T);
            T end = endValue;
            tweener.m_startup = () => { start = getter(); };
            tweener.m_apply = e => setter(lerp(start, end, e));
            tweener.m_from = () =>
            {
                start = end;
                end = getter();
                setter(start);
            };
            DOTween.Add(tweener);
            return tweener;
        }
    }

    /// <summary>A timeline of nested tweens, intervals and callbacks.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Done;
        }

        private readonly List<Item> m_items = new List<Item>();
        private float m_duration;
        private float m_lastInsert;
        private int m_loop;
        private float m_previous = -1f;

        internal Sequence()
        {
            m_ease = Ease.Linear;
        }

        internal override float LoopDuration { get { return m_duration; } }

        public Sequence Append(Tween t)
        {
            return Insert(m_duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(m_lastInsert, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t.m_killed || t.m_parent != null) { return this; }
            DOTween.Remove(t);
            t.m_parent = this;
            if (t.m_loops < 0) { t.m_loops = 1; }
            // A nested tween's delay moves its place on the timeline.
            float at = atPosition + t.m_delay;
            t.m_delay = 0f;
            m_lastInsert = atPosition;
            AddItem(new Item { At = at, Tween = t });
            m_duration = Math.Max(m_duration, at + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_lastInsert = m_duration;
            m_duration += Math.Max(0f, interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(m_duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            AddItem(new Item { At = atPosition, Callback = callback });
            m_duration = Math.Max(m_duration, atPosition);
            return this;
        }

        private void AddItem(Item item)
        {
            int i = m_items.Count;
            while (i > 0 && m_items[i - 1].At > item.At) { i--; }
            m_items.Insert(i, item);
        }

        internal override void Startup() { }

        internal override void Render(int loop, float position, bool fireCallbacks)
        {
            while (m_loop < loop && m_duration > 0f)
            {
                // Finishes the loop being left, then starts the next one.
                Play(m_loop, m_duration, fireCallbacks);
                m_loop++;
                foreach (Item item in m_items)
                {
                    item.Done = false;
                    if (item.Tween != null) { item.Tween.m_complete = false; }
                }
                if (m_loopType != LoopType.Yoyo)
                {
                    for (int i = m_items.Count - 1; i >= 0; i--)
                    {
                        Tween t = m_items[i].Tween;
                        if (t != null && t.m_started && !t.m_killed) { t.Goto(0.0, false); }
                    }
                    m_previous = -1f;
                }
            }
            m_loop = loop;
            Play(loop, position, fireCallbacks);
        }

        private void Play(int loop, float position, bool fireCallbacks)
        {
            float local = m_loopType == LoopType.Yoyo && loop % 2 == 1 ? m_duration - position : position;
            if (m_duration > 0f && m_ease != Ease.Linear) { local = Easing.Evaluate(m_ease, local / m_duration) * m_duration; }
            if (local >= m_previous)
            {
                foreach (Item item in m_items.ToArray())
                {
                    if (item.Done || item.At > local + DOTween.Eps) { continue; }
                    if (item.Callback != null)
                    {
                        item.Done = true;
                        if (fireCallbacks) { DOTween.Safe(item.Callback); }
                        continue;
                    }
                    Tween t = item.Tween;
                    if (t.m_killed) { continue; }
                    if (t.Goto(local - item.At, fireCallbacks))
                    {
                        item.Done = true;
                        t.m_complete = true;
                        if (fireCallbacks) { DOTween.Safe(t.m_onComplete); }
                    }
                }
            }
            else
            {
                // Playing backwards (a yoyo loop): every tween whose span was crossed is rewound.
                for (int i = m_items.Count - 1; i >= 0; i--)
                {
                    Item item = m_items[i];
                    Tween t = item.Tween;
                    if (t == null || t.m_killed || !t.m_started) { continue; }
                    if (item.At > m_previous + DOTween.Eps || item.At + t.FullDuration < local - DOTween.Eps) { continue; }
                    t.Goto(Math.Max(0f, local - item.At), false);
                }
            }
            m_previous = local;
        }

        internal override void KillInternal()
        {
            base.KillInternal();
            foreach (Item item in m_items)
            {
                if (item.Tween != null && !item.Tween.m_killed) { item.Tween.KillInternal(); }
            }
        }
    }
}
