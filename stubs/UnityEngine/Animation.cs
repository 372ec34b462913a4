// Stand-in for the engine's legacy Animation component: clips (defined by the start program) have a
// length and events; a playing clip advances on game time at its state's speed and calls each event
// on the object's behaviours by name as its time passes. Nothing is animated on screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public partial class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public AnimationEvent() { }
        public AnimationEvent(float time, string functionName) { this.time = time; this.functionName = functionName; }
    }

    public partial class AnimationClip : Object
    {
        private readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public AnimationEvent[] events { get { return m_events.ToArray(); } }
        public void AddEvent(AnimationEvent evt) { m_events.Add(evt); m_events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    public partial class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }
        public float normalizedTime { get { return length == 0 ? 1f : time / length; } set { time = value * length; } }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        private static readonly List<Animation> s_playing = new List<Animation>();
        private readonly List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return m_states.ToList().GetEnumerator(); }
        public int GetClipCount() { return m_states.Count; }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }

        public bool isPlaying { get { return m_states.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_states.RemoveAll(s => s.name == newName);
            m_states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
            if (this.clip == null) { this.clip = clip; }
        }

        public bool Play() { return clip != null && Play(m_states.FirstOrDefault(s => s.clip == clip)?.name); }
        public bool Play(string name)
        {
            AnimationState state = name == null ? null : this[name];
            if (state == null) { return false; }
            foreach (AnimationState other in m_states) { other.enabled = false; }
            // Playing from the end when running backwards, as the engine does for a rewound state.
            if (state.speed >= 0 && state.time >= state.length) { state.time = 0f; }
            if (state.speed < 0 && state.time <= 0f) { state.time = state.length; }
            state.enabled = true;
            if (!s_playing.Contains(this)) { s_playing.Add(this); }
            return true;
        }
        public void Stop() { foreach (AnimationState s in m_states) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (AnimationState s in m_states) { s.time = 0f; } }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) { s.time = 0f; } }
        /// <summary>
        /// Does nothing here, unlike the engine's Sample, which applies the playing clips' current
        /// state to the object.
        /// </summary>
        public void Sample() { }
        public bool CrossFade(string name) { return Play(name); }
        /// <summary>
        /// The fade length is ignored: the clip starts at once and the others stop, where the
        /// engine blends over that time.
        /// </summary>
        public bool CrossFade(string name, float fadeLength) { return Play(name); }

        internal static void Reset() { s_playing.Clear(); }

        internal static void AdvanceAll(float dt)
        {
            foreach (Animation animation in s_playing.ToList())
            {
                if (animation.m_destroyed || !animation.gameObject.activeInHierarchy)
                {
                    s_playing.Remove(animation);
                    continue;
                }
                if (!animation.enabled) { continue; }
                foreach (AnimationState state in animation.m_states.Where(s => s.enabled).ToList())
                {
                    animation.Advance(state, dt);
                }
                if (!animation.isPlaying) { s_playing.Remove(animation); }
            }
        }

        private void Advance(AnimationState state, float dt)
        {
            float from = state.time;
            float to = from + dt * state.speed;
            bool ended = state.speed >= 0 ? to >= state.length : to <= 0f;
            to = Mathf.Clamp(to, 0f, state.length);
            state.time = to;
            foreach (AnimationEvent evt in state.clip.events)
            {
                bool passed = state.speed >= 0
                    ? evt.time > from && evt.time <= to || (from == 0f && evt.time == 0f)
                    : evt.time < from && evt.time >= to;
                if (passed && state.enabled && !m_destroyed)
                {
                    gameObject.SendMessage(evt.functionName, evt.stringParameter, SendMessageOptions.DontRequireReceiver);
                }
            }
            // Only Loop restarts here. PingPong and ClampForever end the state, where the engine
            // plays back or holds the last frame, and Default never falls back to the component's
            // wrapMode.
            if (ended && (state.wrapMode == WrapMode.Loop))
            {
                state.time = 0f;
            }
            else if (ended)
            {
                state.enabled = false;
            }
        }
    }

    public partial class AnimationCurve
    {
        private readonly float m_timeStart, m_valueStart, m_timeEnd, m_valueEnd;

        public AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            m_timeStart = timeStart;
            m_valueStart = valueStart;
            m_timeEnd = timeEnd;
            m_valueEnd = valueEnd;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new LinearCurve(timeStart, valueStart, timeEnd, valueEnd);
        }

        protected float Progress(float time)
        {
            return m_timeEnd == m_timeStart ? 1f : Mathf.Clamp01((time - m_timeStart) / (m_timeEnd - m_timeStart));
        }

        public virtual float Evaluate(float time)
        {
            float t = Progress(time);
            // Flat tangents at both ends: the smooth step.
            return m_valueStart + (m_valueEnd - m_valueStart) * (t * t * (3f - 2f * t));
        }

        private class LinearCurve : AnimationCurve
        {
            public LinearCurve(float a, float b, float c, float d) : base(a, b, c, d) { }
            public override float Evaluate(float time) { return m_valueStart + (m_valueEnd - m_valueStart) * Progress(time); }
        }
    }
}
