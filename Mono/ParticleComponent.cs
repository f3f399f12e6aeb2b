/*
 * Plays pooled particle prefabs under a given parent or under the owner object, and tracks them in
 * two ways. Looping effects stay in a list until ClearLoop or Dispose recycles them. One-shot
 * effects are keyed by their end time; Update finds one entry whose end time has passed, completes
 * its task to resume the awaiting Play, and returns the object to the pool. Dispose completes
 * every pending task and recycles all held objects.
 */
using Common;
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mono
{
    public class ParticleComponent : Entity
    {
        private GameObject _go;

        private List<GameObject> _loopParticles;
        /// <summary>
        /// Keyed by end time in TimeHelper.ClientFrame units, with the same key as _cTasks, so both
        /// entries of one effect are found together.
        /// </summary>
        private Dictionary<long, GameObject> _particles;
        private Dictionary<long, CTask> _cTasks;
        [CustomMethod(CustomMethodType.Awake)]
        public void Awake(GameObject go)
        {
            _go = go;
            _loopParticles = new List<GameObject>();
            _particles = new Dictionary<long, GameObject>();
            _cTasks = new Dictionary<long, CTask>();
        }

        /// <summary>
        /// For a one-shot effect this completes when Update removes its entry; a looping effect
        /// returns at once.
        /// </summary>
        public async CTask<GameObject> Play(string bundleName,string prefab,Transform effectParent,Vector3 position)
        {
            try
            {
                GameObject gameObject = await GObjectPool.Instance.FetchGObjectAsync(bundleName, prefab);
                if (effectParent == null)
                {
                    gameObject.transform.parent = _go.transform;
                }
                else
                {
                    gameObject.transform.parent = effectParent;
                }
                gameObject.transform.localPosition = position;
                ParticleSystem particle = gameObject.GetComponent<ParticleSystem>();
                particle.Play();
                if (!particle.main.loop)
                {
                    // Example: duration 1.5 at ClientFrame 20000 gives key 21500; if another
                    // effect already holds 21500, the loop moves on to 21501, keeping keys unique
                    // for Dictionary.Add.
                    long endTime = TimeHelper.ClientFrame() + (long)(1000 * particle.main.duration);
                    CTask task = CTask.Create(true);
                    while (_cTasks.ContainsKey(endTime))
                    {
                        endTime++;
                    }
                    _cTasks.Add(endTime, task);
                    _particles.Add(endTime, gameObject);
                    await task;
                }
                else
                {
                    _loopParticles.Add(gameObject);
                }
                return gameObject;
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                // The exception is logged, then rethrown with its stack trace preserved.
                throw;
            }

        }

        /// <summary>
        /// Unlike the awaitable form, this sets no local position; the callback runs after the
        /// duration and never runs for a looping effect.
        /// </summary>
        public async void Play(string bundleName, string prefab, Transform effectParent,Action callback)
        {
            try
            {
                CTask cTask = CTask.Create(true);
                GameObject gameObject = await GObjectPool.Instance.FetchGObjectAsync(bundleName, prefab);
                if (effectParent == null)
                {
                    gameObject.transform.parent = _go.transform;
                }
                else
                {
                    gameObject.transform.parent = effectParent;
                }
                ParticleSystem particle = gameObject.GetComponent<ParticleSystem>();
                particle.Play();
                if (!particle.main.loop)
                {
                    long endTime = TimeHelper.ClientFrame() + (long)(1000 * particle.main.duration);
                    while (_cTasks.ContainsKey(endTime))
                    {
                        endTime++;
                    }
                    _cTasks.Add(endTime, cTask);
                    _particles.Add(endTime, gameObject);
                    await cTask;
                    callback?.Invoke();
                }
                else
                {
                    _loopParticles.Add(gameObject);
                }
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                throw;
            }
        }
        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            // Only the first expired entry is handled each frame; when several are due, they
            // finish over successive frames.
            foreach (var pair in _cTasks)
            {
                if (TimeHelper.ClientFrame() > pair.Key)
                {
                    pair.Value.SetResult();
                    _cTasks.Remove(pair.Key);
                    _particles.TryGetValue(pair.Key, out GameObject go);
                    if (go != null)
                    {
                        GObjectPool.Instance.Recycle(go);
                    }
                    _particles.Remove(pair.Key);
                    // Returning right after the removals keeps the foreach valid, since continuing
                    // to enumerate a modified Dictionary throws.
                    return;
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (var go in _loopParticles)
            {
                GObjectPool.Instance.Recycle(go);
            }
            // Keys are copied to an array first so that entries can be removed while looping.
            long[] keys = _cTasks.Keys.ToArray();
            foreach (var key in keys)
            {
                _cTasks[key].SetResult();
                _cTasks.Remove(key);
                GObjectPool.Instance.Recycle(_particles[key]);
                _particles.Remove(key);
            }
        }

        /// <summary>
        /// Recycles and forgets only looping effects; one-shot effects keep waiting for their end
        /// time.
        /// </summary>
        public void ClearLoop()
        {
            foreach (var go in _loopParticles)
            {
                GObjectPool.Instance.Recycle(go);
            }
            _loopParticles.Clear();
        }
    }
}
