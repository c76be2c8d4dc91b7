// Replacement for the pool manager asset (outside code): a destroyed instance is deactivated and
// cached, an instantiate reuses a cached one with its [PoolRestoreValue] fields (all fields under
// [PoolRestoreAllValues]) set back to the prefab's values.
global using CreativeSpore.PoolExtension;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CreativeSpore
{
    public static class PoolManager
    {
        class Pool
        {
            public GameObject Prefab;
            public readonly Stack<GameObject> Cache = new Stack<GameObject>();
            public readonly HashSet<GameObject> Active = new HashSet<GameObject>();
        }

        static readonly Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();
        static readonly Dictionary<GameObject, Pool> poolOfInstance = new Dictionary<GameObject, Pool>();

        static GameObject GameObjectOf(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

        static Pool PoolOf(Object prefab)
        {
            var key = GameObjectOf(prefab);
            if (!pools.TryGetValue(key, out var pool))
                pools[key] = pool = new Pool { Prefab = key };
            return pool;
        }

        public static void PreCacheInstances(Object prefab, int count)
        {
            var pool = PoolOf(prefab);
            while (pool.Cache.Count < count)
            {
                var instance = Object.Instantiate(pool.Prefab);
                instance.SetActive(false);
                poolOfInstance[instance] = pool;
                pool.Cache.Push(instance);
            }
        }

        public static int GetActiveInstances(Object prefab) => PoolOf(prefab).Active.Count(g => g != null);
        public static int GetCacheSize(Object prefab) => PoolOf(prefab).Cache.Count(g => g != null);

        public static void DestroyAll()
        {
            foreach (var instance in pools.Values.SelectMany(p => p.Cache.Concat(p.Active)).Where(g => g != null))
                Object.Destroy(instance);
            pools.Clear();
            poolOfInstance.Clear();
        }

        internal static GameObject Take(Object prefab, Transform parent)
        {
            var pool = PoolOf(prefab);
            GameObject instance = null;
            while (instance == null && pool.Cache.Count > 0)
                instance = pool.Cache.Pop();
            if (instance == null)
            {
                instance = Object.Instantiate(pool.Prefab, parent);
                poolOfInstance[instance] = pool;
            }
            else
            {
                Restore(pool.Prefab, instance);
                instance.transform.SetParent(parent, false);
            }
            pool.Active.Add(instance);
            return instance;
        }

        internal static void Activate(GameObject instance) => instance.SetActive(true);

        internal static bool Return(GameObject instance)
        {
            if (!poolOfInstance.TryGetValue(instance, out var pool))
                return false;
            pool.Active.Remove(instance);
            instance.SetActive(false);
            pool.Cache.Push(instance);
            return true;
        }

        static void Restore(GameObject prefab, GameObject instance)
        {
            var originals = prefab.GetComponentsInChildren<MonoBehaviour>(true);
            var copies = instance.GetComponentsInChildren<MonoBehaviour>(true);
            for (int i = 0; i < originals.Length && i < copies.Length; i++)
            {
                bool all = originals[i].GetType().GetCustomAttribute<PoolRestoreAllValues>() != null;
                foreach (var field in originals[i].GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (all || field.GetCustomAttribute<PoolRestoreValue>() != null)
                        field.SetValue(copies[i], field.GetValue(originals[i]));
                }
            }
        }
    }
}

namespace CreativeSpore.PoolExtension
{
    public static class PoolExtensionMethods
    {
        public static bool PoolEnabled = true;

        public static T PoolInstantiate<T>(this MonoBehaviour caller, T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            if (!PoolEnabled)
                return Object.Instantiate(original, position, rotation, parent);
            var instance = PoolManager.Take(original, parent);
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            PoolManager.Activate(instance);
            return Matching(original, instance);
        }

        public static T PoolInstantiate<T>(this MonoBehaviour caller, T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (!PoolEnabled)
                return Object.Instantiate(original, parent, worldPositionStays);
            var instance = PoolManager.Take(original, parent);
            PoolManager.Activate(instance);
            return Matching(original, instance);
        }

        public static void PoolDestroy(this MonoBehaviour caller, Object obj)
        {
            var instance = obj as GameObject ?? ((Component)obj).gameObject;
            if (!PoolEnabled || !PoolManager.Return(instance))
                Object.Destroy(instance);
        }

        static T Matching<T>(T original, GameObject instance) where T : Object =>
            original is GameObject ? (T)(Object)instance : (T)(Object)instance.GetComponents<Component>().First(c => c.GetType() == original.GetType());
    }
}
