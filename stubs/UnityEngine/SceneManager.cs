// Stand-in for the engine's scene manager: a scene is built by a builder that the start program
// registers under the scene's name; loading runs the builder, then wakes the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial class Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get; internal set; }
        public int buildIndex { get; internal set; }
        /// <summary>
        /// IsValid is always true in this stub, unlike Unity, where it is false for a scene that
        /// isn't valid.
        /// </summary>
        public bool IsValid() { return true; }
        public GameObject[] GetRootGameObjects()
        {
            return GameObject.AllLoaded().Where(g => g.transform.parent == null && g.m_scene == this).ToArray();
        }
    }

    public static partial class SceneManager
    {
        private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        private static readonly List<Scene> s_loaded = new List<Scene>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static Scene s_active;

        internal static Scene BuildingScene { get; private set; }
        internal static Scene DontDestroyScene { get; private set; }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static int sceneCount { get { return s_loaded.Count; } }

        internal static void Reset()
        {
            s_builders.Clear();
            s_loaded.Clear();
            s_pending.Clear();
            s_active = null;
            BuildingScene = null;
            DontDestroyScene = new Scene { name = "DontDestroyOnLoad", isLoaded = true };
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        static SceneManager() { Reset(); }

        /// <summary>Registers the code that builds a scene's objects (the start program's part).</summary>
        public static void RegisterBuilder(string name, Action build) { s_builders[name] = build; }

        public static bool HasBuilder(string name) { return s_builders.ContainsKey(name); }

        public static Scene GetActiveScene() { return s_active; }
        public static Scene GetSceneAt(int index) { return s_loaded[index]; }
        public static Scene GetSceneByName(string name) { return s_loaded.FirstOrDefault(s => s.name == name); }
        /// <summary>
        /// This stub always accepts the scene and returns true, whereas Unity returns false for a
        /// scene that isn't loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { s_active = scene; return true; }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { Load(name, mode); }
        /// <summary>
        /// Loading by index does nothing in this stub, unlike Unity, which loads the scene with
        /// that build index.
        /// </summary>
        public static void LoadScene(int index) { }

        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_pending.Add((name, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            Scene scene = GetSceneByName(name);
            if (scene != null) { Unload(scene); }
            op.Complete();
            return op;
        }

        internal static void ProcessLoads()
        {
            foreach (var pending in s_pending.ToList())
            {
                s_pending.Remove(pending);
                try
                {
                    Load(pending.name, pending.mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                pending.op.Complete();
            }
        }

        private static void Unload(Scene scene)
        {
            foreach (GameObject go in scene.GetRootGameObjects()) { go.DestroyNow(); }
            scene.isLoaded = false;
            s_loaded.Remove(scene);
            sceneUnloaded?.Invoke(scene);
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (!s_builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Debug.Log("Loading scene " + name + " (" + mode + ")");
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene old in s_loaded.ToList()) { Unload(old); }
            }
            var scene = new Scene { name = name, buildIndex = s_loaded.Count };
            Scene previous = BuildingScene;
            BuildingScene = scene;
            try
            {
                build();
            }
            finally
            {
                BuildingScene = previous;
            }
            s_loaded.Add(scene);
            if (s_active == null || mode == LoadSceneMode.Single) { s_active = scene; }
            scene.isLoaded = true;
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                if (root.m_activeSelf) { Lifecycle.Activated(root); }
            }
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
