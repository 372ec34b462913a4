using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Systems register in Awake; after LoadSystems each one is started once all its dependencies
    /// report loaded. IsInitialised is true when every registered system has loaded.
    /// </summary>
    public class SystemLoader : Singleton<SystemLoader>
    {
        private readonly List<ILoadableSystem> m_systems = new List<ILoadableSystem>();
        private readonly Dictionary<ILoadableSystem, string> m_names = new Dictionary<ILoadableSystem, string>();
        private readonly HashSet<ILoadableSystem> m_started = new HashSet<ILoadableSystem>();
        private readonly HashSet<ILoadableSystem> m_reported = new HashSet<ILoadableSystem>();
        private bool m_loading;

        public void RegisterLoadable(ILoadableSystem system, string systemName)
        {
            if (m_systems.Contains(system))
            {
                return;
            }
            m_systems.Add(system);
            m_names[system] = systemName;
            Debug.Log("SystemLoader: registered " + systemName);
            if (m_loading)
            {
                StartReadySystems();
            }
        }

        public void LoadSystems()
        {
            Debug.Log("SystemLoader: loading " + m_systems.Count + " systems");
            m_loading = true;
            StartReadySystems();
        }

        public bool IsInitialised()
        {
            return m_loading && m_systems.All(system => system.IsLoaded());
        }

        void Update()
        {
            if (m_loading)
            {
                StartReadySystems();
            }
        }

        private bool DependenciesLoaded(ILoadableSystem system)
        {
            ILoadableSystem[] dependencies = system.GetDependencies() ?? new ILoadableSystem[0];
            return dependencies.All(dependency => dependency == null || dependency.IsLoaded());
        }

        private void StartReadySystems()
        {
            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                foreach (ILoadableSystem system in m_systems.ToList())
                {
                    if (!m_started.Contains(system) && DependenciesLoaded(system))
                    {
                        m_started.Add(system);
                        startedAny = true;
                        Debug.Log("SystemLoader: starting " + m_names[system]);
                        system.StartLoad();
                    }
                    if (m_started.Contains(system) && !m_reported.Contains(system) && system.IsLoaded())
                    {
                        m_reported.Add(system);
                        startedAny = true;
                        Debug.Log("SystemLoader: " + m_names[system] + " loaded");
                    }
                }
            }
        }
    }
}
