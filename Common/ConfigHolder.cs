/*
 * Holds a serialized list of configs and, once Init has run, finds them by ID through a dictionary
 * that TryGet, GetAll and GetFirst all read. If any of those is called before Init, the dictionary
 * is still null.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Common {

    public abstract class ConfigHolder
    {
        public abstract Type ConfigType { get; }
        public abstract IConfig GetFirst();
        public abstract List<IConfig> GetAll();
        public abstract IConfig TryGet(int id);
        public virtual void Init() { }
    }

    [Serializable]
    public abstract class ConfigHolder<T> : ConfigHolder where T : IConfig
    {
        public List<T> configs;
        private Dictionary<long, IConfig> _dictionary;

        public override void Init()
        {
            this._dictionary = new Dictionary<long, IConfig>();
            foreach (var config in this.configs)
            {
                // Dictionary.Add throws when two configs share an ID, so duplicate IDs make Init
                // fail.
                this._dictionary.Add(config.GetID(), config);
            }
        }

        public override Type ConfigType => typeof(T);

        public override IConfig TryGet(int id)
        {
            if (!this._dictionary.TryGetValue(id, out IConfig config))
            {
                return null;
            }
            return config;
        }

        public override List<IConfig> GetAll()
        {
            // ToList builds a new list on each call.
            return this._dictionary.Values.ToList();
        }

        public override IConfig GetFirst()
        {
            // First throws when no configs were loaded.
            return this._dictionary.Values.First();
        }
    }
}
