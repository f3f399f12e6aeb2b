/*
 * Keeps an inspector-edited list of key-to-object pairs and rebuilds a lookup dictionary from it
 * whenever Unity deserializes the component, so lookups by key never walk the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mono
{
    public class ReferenceCollector : MonoBehaviour, ISerializationCallbackReceiver
    {
        public List<ReferenceCollectorData> data = new List<ReferenceCollectorData>();
        private readonly Dictionary<string, UnityEngine.Object> dict = new Dictionary<string, UnityEngine.Object>();

        /// <summary>
        /// Returns null both when the key is absent and when the stored object is not a T.
        /// </summary>
        public T Get<T>(string key) where T : class
        {
            UnityEngine.Object obj;
            if (!dict.TryGetValue(key, out obj))
            {
                return null;
            }

            return obj as T;
        }
        
        public UnityEngine.Object GetObject(string key)
        {
            UnityEngine.Object obj;
            if (!dict.TryGetValue(key, out obj))
            {
                return null;
            }

            return obj;
        }

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Runs after Unity fills the list. The dictionary is cleared first so stale keys
        /// disappear, and for duplicate keys the first entry in the list wins.
        /// </summary>
        public void OnAfterDeserialize()
        {
            dict.Clear();
            foreach (ReferenceCollectorData referenceCollectorData in data)
            {
                if (!dict.ContainsKey(referenceCollectorData.key))
                {
                    dict.Add(referenceCollectorData.key, referenceCollectorData.gameObject);
                }
            }
        }
    }

    [Serializable]
    public class ReferenceCollectorData
    {
        public string key;
        public UnityEngine.Object gameObject;
    }
}
