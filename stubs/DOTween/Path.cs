// Stand-in for DOTween (the tweening library): the path a DOPath tween follows, linear or
// Catmull-Rom through its waypoints, walked at constant speed.
using System;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path
    {
        public PathType type;
        public Vector3[] wps;

        private readonly Vector3[] m_samples;
        private readonly float[] m_lengths;

        /// <summary>A path through the waypoints (the first is the start), sampled resolution times a segment.</summary>
        internal Path(PathType type, Vector3[] waypoints, int resolution)
        {
            this.type = type;
            wps = waypoints;
            int segments = Math.Max(0, waypoints.Length - 1);
            int steps = type == PathType.Linear ? 1 : Math.Max(1, resolution);
            m_samples = new Vector3[segments * steps + 1];
            m_lengths = new float[m_samples.Length];
            for (int s = 0; s < segments; s++)
            {
                for (int i = 0; i < steps; i++) { m_samples[s * steps + i] = Point(s, (float)i / steps); }
            }
            m_samples[m_samples.Length - 1] = waypoints[waypoints.Length - 1];
            for (int i = 1; i < m_samples.Length; i++) { m_lengths[i] = m_lengths[i - 1] + Vector3.Distance(m_samples[i - 1], m_samples[i]); }
        }

        public float length { get { return m_lengths[m_lengths.Length - 1]; } }

        private Vector3 Point(int segment, float t)
        {
            Vector3 p1 = wps[segment];
            Vector3 p2 = wps[segment + 1];
            if (type == PathType.Linear) { return Vector3.LerpUnclamped(p1, p2, t); }
            Vector3 p0 = wps[Math.Max(segment - 1, 0)];
            Vector3 p3 = wps[Math.Min(segment + 2, wps.Length - 1)];
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        /// <summary>The point at the given share (0 to 1) of the path's length.</summary>
        internal Vector3 GetPoint(float percentage)
        {
            float target = Mathf.Clamp01(percentage) * length;
            for (int i = 1; i < m_samples.Length; i++)
            {
                if (m_lengths[i] < target && i < m_samples.Length - 1) { continue; }
                float span = m_lengths[i] - m_lengths[i - 1];
                return Vector3.LerpUnclamped(m_samples[i - 1], m_samples[i], span > 0f ? Mathf.Clamp01((target - m_lengths[i - 1]) / span) : 1f);
            }
            return m_samples[m_samples.Length - 1];
        }
    }
}
