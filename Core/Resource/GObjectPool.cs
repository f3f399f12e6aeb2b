using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Instances of prefabs, reused: Recycle deactivates an instance and keeps it for the next
    /// fetch of the same prefab.
    /// </summary>
    public class GObjectPool : Entity
    {
        public static GObjectPool Instance { get; set; }

        // Every instance made here, with its "bundle/prefab" key, and the recycled ones per key.
        private readonly Dictionary<GameObject, string> _keys = new Dictionary<GameObject, string>(ReferenceEqualityComparer.Instance);
        private readonly HashSet<GameObject> _idle = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<string, Stack<GameObject>> _idleByKey = new Dictionary<string, Stack<GameObject>>();

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// A recycled instance of the prefab, activated again, or else a new one (loading the
        /// bundle if needed), placed at the scene root.
        /// </summary>
        public async CTask<GameObject> FetchGObjectAsync(string bundleName, string prefabName)
        {
            string key = bundleName + "/" + prefabName;
            if (_idleByKey.TryGetValue(key, out Stack<GameObject> idle))
            {
                while (idle.Count > 0)
                {
                    GameObject recycled = idle.Pop();
                    _idle.Remove(recycled);
                    if (recycled == null)
                    {
                        // Destroyed while it waited in the pool.
                        _keys.Remove(recycled);
                        continue;
                    }
                    recycled.SetActive(true);
                    return recycled;
                }
            }

            await ResourcesComponent.Instance.LoadBundleAsync(bundleName);
            GameObject prefab = ResourcesComponent.Instance.GetAsset(bundleName, prefabName) as GameObject;
            if (prefab == null)
            {
                throw new InvalidCastException($"asset {prefabName} of bundle {bundleName} is not a prefab");
            }
            GameObject gameObject = UnityEngine.Object.Instantiate(prefab);
            _keys.Add(gameObject, key);
            return gameObject;
        }

        /// <summary>
        /// Deactivates a pooled instance for reuse (twice is harmless); an object that did not
        /// come from the pool is destroyed.
        /// </summary>
        public void Recycle(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return;
            }
            if (!_keys.TryGetValue(gameObject, out string key))
            {
                UnityEngine.Object.Destroy(gameObject);
                return;
            }
            if (!_idle.Add(gameObject))
            {
                return;
            }
            gameObject.SetActive(false);
            if (!_idleByKey.TryGetValue(key, out Stack<GameObject> idle))
            {
                _idleByKey.Add(key, idle = new Stack<GameObject>());
            }
            idle.Push(gameObject);
        }
    }
}
