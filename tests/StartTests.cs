using System.Collections.Generic;
using Fenlera;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TheProgramStartsLoadsItsSystemsAndRemovesTheSplash()
        {
            using (var game = new TestGame())
            {
                game.Run("wait 3");

                // The splash and initial loader are gone once the main scene has been added
                // additively.
                Assert.True(SystemLoader.Instance.IsInitialised());
                Assert.True(SceneManager.GetSceneByName("MainScene").isLoaded);
                Assert.Null(GameObject.Find("SplashCanvas"));
                Assert.Null(GameObject.Find("InitialLoader"));
                Assert.Contains("Loading scene MainScene (Additive)", game.Log);
            }
        }

        private class FakeSystem : MonoBehaviour, ILoadableSystem
        {
            /// <summary>
            /// Static, so it is cleared at the start of each test.
            /// </summary>
            public static List<string> Events = new List<string>();
            public FakeSystem Dependency;
            public int FramesToLoad;
            private bool m_started;

            /// <summary>
            /// Registers in Awake, so a SystemLoader must already exist when this object is
            /// created.
            /// </summary>
            void Awake() { SystemLoader.Instance.RegisterLoadable(this, name); }
            public void StartLoad() { m_started = true; Events.Add("start " + name); }
            void Update() { if (m_started && FramesToLoad > 0) { FramesToLoad--; } }
            public bool IsLoaded() { return m_started && FramesToLoad == 0; }
            public ILoadableSystem[] GetDependencies() { return Dependency == null ? new ILoadableSystem[0] : new ILoadableSystem[] { Dependency }; }
        }

        [Fact]
        public void ASystemStartsOnlyAfterItsDependenciesHaveLoaded()
        {
            Engine.Reset();
            FakeSystem.Events.Clear();
            SceneManager.RegisterBuilder("Systems", () =>
            {
                // The loader is created first, so the systems' Awake can register with it.
                new GameObject("Loader").AddComponent<SystemLoader>();
                FakeSystem first = new GameObject("first").AddComponent<FakeSystem>();
                first.FramesToLoad = 3;
                FakeSystem second = new GameObject("second").AddComponent<FakeSystem>();
                second.Dependency = first;
            });
            SceneManager.LoadScene("Systems");

            // Only first starts at once, since second depends on it.
            SystemLoader.Instance.LoadSystems();
            Assert.Equal(new[] { "start first" }, FakeSystem.Events);
            Engine.Step();
            Engine.Step();
            Assert.Equal(new[] { "start first" }, FakeSystem.Events);
            Assert.False(SystemLoader.Instance.IsInitialised());

            // first counts down 3, 2, 1, 0 over three frames. By the fourth, second has started
            // and, needing no frames, is loaded at once.
            Engine.Step();
            Engine.Step();
            Assert.Equal(new[] { "start first", "start second" }, FakeSystem.Events);
            Assert.True(SystemLoader.Instance.IsInitialised());
        }
    }
}
