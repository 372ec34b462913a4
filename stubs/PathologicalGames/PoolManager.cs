// Replaces PathologicalGames' PoolManager: named spawn pools that reuse despawned instances of a prefab, activating them and sending OnSpawned/OnDespawned as the pool does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PathologicalGames
{
    /// <summary>The pools by name.</summary>
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>
    /// Pools by name: a SpawnPool component registers itself under its poolName; asking for a
    /// name no pool has creates one, on its own game object kept across scenes.
    /// </summary>
    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> m_pools = new Dictionary<string, SpawnPool>();
        private Scene m_keptScene;

        public SpawnPool this[string key]
        {
            get
            {
                if (TryGetValue(key, out SpawnPool pool))
                {
                    return pool;
                }
                return Create(key);
            }
        }

        public int Count
        {
            get
            {
                Prune();
                return m_pools.Count;
            }
        }

        public bool ContainsKey(string poolName)
        {
            return TryGetValue(poolName, out SpawnPool pool);
        }

        public bool TryGetValue(string poolName, out SpawnPool pool)
        {
            Prune();
            if (m_pools.TryGetValue(poolName, out pool))
            {
                return true;
            }
            // A pool of a scene whose Awake has not run yet (its scene is still being built).
            pool = UnityEngine.Object.FindObjectsOfType<SpawnPool>().FirstOrDefault(p => p.poolName == poolName);
            if (pool != null)
            {
                m_pools[poolName] = pool;
                return true;
            }
            return false;
        }

        /// <summary>A new pool of that name on its own game object, kept across scene loads.</summary>
        public SpawnPool Create(string poolName)
        {
            var go = new GameObject(poolName + "Pool");
            UnityEngine.Object.DontDestroyOnLoad(go);
            SpawnPool pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            Add(pool);
            Debug.Log("PoolManager: created pool " + poolName);
            return pool;
        }

        internal void Add(SpawnPool pool)
        {
            Prune();
            if (m_pools.TryGetValue(pool.poolName, out SpawnPool existing) && existing != pool)
            {
                Debug.LogWarning("PoolManager: a second pool named " + pool.poolName + " replaces the first");
            }
            m_pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            if (pool.poolName != null && m_pools.TryGetValue(pool.poolName, out SpawnPool existing) && ReferenceEquals(existing, pool))
            {
                m_pools.Remove(pool.poolName);
            }
        }

        /// <summary>Drops destroyed pools, and every pool when the engine was reset for a new run.</summary>
        private void Prune()
        {
            if (!ReferenceEquals(m_keptScene, SceneManager.DontDestroyScene))
            {
                m_keptScene = SceneManager.DontDestroyScene;
                m_pools.Clear();
            }
            foreach (string name in m_pools.Where(p => p.Value == null).Select(p => p.Key).ToList())
            {
                m_pools.Remove(name);
            }
        }
    }

    /// <summary>
    /// One pool. Spawn reuses a despawned instance of the prefab or instantiates a new one (named as
    /// the prefab), resets its local transform to the prefab's, parents it (under the given parent
    /// or the pool), activates it and broadcasts OnSpawned(pool). Despawn broadcasts
    /// OnDespawned(pool), deactivates the instance and keeps it under the pool for reuse.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        private readonly Dictionary<Transform, Transform> m_prefabOf = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);
        private readonly HashSet<Transform> m_spawned = new HashSet<Transform>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<Transform, List<Transform>> m_despawned = new Dictionary<Transform, List<Transform>>(ReferenceEqualityComparer.Instance);

        /// <summary>The transform despawned instances are kept under.</summary>
        public Transform group { get { return transform; } }

        public string groupName { get { return poolName; } }

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                poolName = gameObject.name.EndsWith("Pool") ? gameObject.name.Substring(0, gameObject.name.Length - 4) : gameObject.name;
            }
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, null);
        }

        public Transform Spawn(GameObject prefab)
        {
            return Spawn(prefab == null ? null : prefab.transform, null);
        }

        public Transform Spawn(GameObject prefab, Transform parent)
        {
            return Spawn(prefab == null ? null : prefab.transform, parent);
        }

        public Transform Spawn(Transform prefab, Transform parent)
        {
            if (prefab == null)
            {
                Debug.LogError("SpawnPool " + poolName + ": Spawn with no prefab");
                return null;
            }
            Prune();
            Transform target = parent != null ? parent : group;
            Transform instance = TakeDespawned(prefab);
            if (instance == null)
            {
                instance = UnityEngine.Object.Instantiate(prefab, target, false);
                instance.name = prefab.name;
                m_prefabOf[instance] = prefab;
            }
            else if (instance.parent != target)
            {
                instance.SetParent(target, false);
            }
            instance.localPosition = prefab.localPosition;
            instance.localRotation = prefab.localRotation;
            instance.localScale = prefab.localScale;
            m_spawned.Add(instance);
            instance.gameObject.SetActive(true);
            instance.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            Despawn(instance, null);
        }

        /// <summary>Despawns and keeps the instance under the given parent instead of the pool.</summary>
        public void Despawn(Transform instance, Transform parent)
        {
            if (instance == null || !m_spawned.Contains(instance))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " is not spawned by this pool");
                return;
            }
            m_spawned.Remove(instance);
            instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
            Transform target = parent != null ? parent : group;
            if (instance.parent != target)
            {
                instance.SetParent(target, false);
            }
            Transform prefab = m_prefabOf[instance];
            if (!m_despawned.TryGetValue(prefab, out List<Transform> list))
            {
                list = new List<Transform>();
                m_despawned[prefab] = list;
            }
            list.Add(instance);
        }

        /// <summary>Despawns every spawned instance.</summary>
        public void DespawnAll()
        {
            foreach (Transform instance in m_spawned.ToList())
            {
                Despawn(instance);
            }
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && m_spawned.Contains(instance);
        }

        private Transform TakeDespawned(Transform prefab)
        {
            if (!m_despawned.TryGetValue(prefab, out List<Transform> list) || list.Count == 0)
            {
                return null;
            }
            Transform instance = list[0];
            list.RemoveAt(0);
            return instance;
        }

        /// <summary>Forgets instances that were destroyed while out of the pool's hands.</summary>
        private void Prune()
        {
            m_spawned.RemoveWhere(t => t == null);
            foreach (List<Transform> list in m_despawned.Values)
            {
                list.RemoveAll(t => t == null);
            }
            foreach (Transform dead in m_prefabOf.Keys.Where(t => t == null).ToList())
            {
                m_prefabOf.Remove(dead);
            }
        }
    }
}
