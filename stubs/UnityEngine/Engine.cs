// Stand-in for the engine's player loop: one call to Step is one frame of 1/30 s of game time.
// The start program (player/) drives it; every callback runs on the calling thread.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        public const float FrameTime = 1f / 30f;

        private static readonly List<(Object obj, float at)> s_toDestroy = new List<(Object, float)>();

        /// <summary>Raised each frame after the behaviours' Update, for tween and timer replacements.</summary>
        public static event Action Frame;

        /// <summary>Raised at the end of each frame, after LateUpdate.</summary>
        public static event Action EndOfFrame;

        /// <summary>Clears every scene, object, timer and preference so a new run starts fresh.</summary>
        public static void Reset()
        {
            Scheduler.Reset();
            Animation.Reset();
            s_toDestroy.Clear();
            Lifecycle.s_pendingStart.Clear();
            GameObject.ForgetAll();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            AndroidDevice.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Frame = null;
            EndOfFrame = null;
            Application.Reset();
            DG.Tweening.DOTween.Clear();
            UniRx.FrameClock.Reset();
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_toDestroy.Add((obj, Time.time + delay));
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return GameObject.AllLoaded()
                .Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_components.OfType<MonoBehaviour>())
                .Where(b => b.enabled && !b.m_destroyed)
                .ToList();
        }

        private static void RunStarts()
        {
            while (Lifecycle.s_pendingStart.Count > 0)
            {
                List<MonoBehaviour> batch = Lifecycle.s_pendingStart.ToList();
                Lifecycle.s_pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_started || mb.m_destroyed || !mb.isActiveAndEnabled) { continue; }
                    mb.m_started = true;
                    Lifecycle.Call(mb, "Start", null);
                }
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            SceneManager.ProcessLoads();
            RunStarts();
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_started && mb.isActiveAndEnabled) { Lifecycle.Call(mb, "Update", null); }
            }
            Animation.AdvanceAll(Time.deltaTime);
            Scheduler.RunInvokes();
            Scheduler.RunCoroutines(false);
            Safe(Frame);
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_started && mb.isActiveAndEnabled) { Lifecycle.Call(mb, "LateUpdate", null); }
            }
            GUI.RunFrame(Behaviours());
            Scheduler.RunCoroutines(true);
            Safe(EndOfFrame);
            RunDestroys();
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) { Step(); }
        }

        private static void Safe(Action action)
        {
            if (action == null) { return; }
            foreach (Action a in action.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static void RunDestroys()
        {
            foreach (var item in s_toDestroy.ToList())
            {
                if (Time.time + 0.0001f < item.at) { continue; }
                s_toDestroy.Remove(item);
                if (item.obj is GameObject && !item.obj.m_destroyed) { Debug.Log("Destroyed " + item.obj.name); }
                try { item.obj.DestroyNow(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>Sends a message to every live behaviour (application pause, focus, quit).</summary>
        public static void Broadcast(string message, object value = null)
        {
            foreach (MonoBehaviour mb in GameObject.AllLoaded().SelectMany(g => g.m_components.OfType<MonoBehaviour>()).Where(b => b.m_awoken && !b.m_destroyed).ToList())
            {
                Lifecycle.Call(mb, message, value);
            }
        }

        /// <summary>Every live game object of the loaded scenes, roots first, in hierarchy order.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            return GameObject.AllLoaded();
        }
    }
}
