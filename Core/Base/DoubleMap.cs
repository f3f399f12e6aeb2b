/*
 * Keeps two dictionaries in step, key to value and value to key, so each key and each value
 * appears once. GetValueByKey returns the default for a missing key, such as 0 for int values.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// A one-to-one map readable both ways; a key or a value may appear only once.
    /// </summary>
    public class DoubleMap<K, V>
    {
        private readonly Dictionary<K, V> _values = new Dictionary<K, V>();
        private readonly Dictionary<V, K> _keys = new Dictionary<V, K>();

        public void Add(K key, V value)
        {
            // Both sides are checked before either Add, so a rejected pair leaves the two
            // dictionaries matching.
            if (_values.ContainsKey(key) || _keys.ContainsKey(value))
            {
                throw new ArgumentException($"DoubleMap already holds key {key} or value {value}");
            }
            _values.Add(key, value);
            _keys.Add(value, key);
        }

        public bool ContainsKey(K key)
        {
            return _values.ContainsKey(key);
        }

        public V GetValueByKey(K key)
        {
            return _values.TryGetValue(key, out V value) ? value : default;
        }
    }
}
