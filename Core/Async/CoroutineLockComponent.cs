/*
 * Serializes async work per long key. Wait hands back a CTask that completes with a CoroutineLock
 * once the key is free; disposing that lock passes the key straight to the next queued waiter or
 * frees it. _locked holds every key currently held, and _waiting holds the FIFO of pending tasks
 * for each key.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// A held lock on one key; Dispose releases it to the next waiter.
    /// </summary>
    public sealed class CoroutineLock : IDisposable
    {
        private CoroutineLockComponent _owner;
        private readonly long _key;

        internal CoroutineLock(CoroutineLockComponent owner, long key)
        {
            _owner = owner;
            _key = key;
        }

        public void Dispose()
        {
            CoroutineLockComponent owner = _owner;
            // Cleared first, so a second Dispose of the same lock does nothing and can't release a
            // key now held by someone else.
            _owner = null;
            owner?.Release(_key);
        }
    }

    /// <summary>
    /// Per-key locks for async code: waiters on one key get the lock one at a time, first come
    /// first served.
    /// </summary>
    public class CoroutineLockComponent : Entity
    {
        public static CoroutineLockComponent Instance { get; set; }

        private readonly HashSet<long> _locked = new HashSet<long>();
        private readonly Dictionary<long, Queue<CTask<CoroutineLock>>> _waiting = new Dictionary<long, Queue<CTask<CoroutineLock>>>();

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
        }

        public CTask<CoroutineLock> Wait(long key)
        {
            CTask<CoroutineLock> task = CTask<CoroutineLock>.Create();
            // Add returns true only for a free key, which is then held at once and the task
            // returned already complete.
            if (_locked.Add(key))
            {
                task.SetResult(new CoroutineLock(this, key));
                return task;
            }
            if (!_waiting.TryGetValue(key, out Queue<CTask<CoroutineLock>> queue))
            {
                _waiting.Add(key, queue = new Queue<CTask<CoroutineLock>>());
            }
            queue.Enqueue(task);
            return task;
        }

        internal void Release(long key)
        {
            if (_waiting.TryGetValue(key, out Queue<CTask<CoroutineLock>> queue) && queue.Count > 0)
            {
                // The key stays in _locked and passes directly to the oldest waiter, whose code
                // resumes inline inside this Dispose. Example: A holds key 5 while B and C wait;
                // A's Dispose resumes B, B's Dispose resumes C, and C's Dispose finds the queue
                // empty and frees key 5.
                queue.Dequeue().SetResult(new CoroutineLock(this, key));
                return;
            }
            // No waiter left: both the empty queue and the held mark go, so the next Wait for this
            // key succeeds immediately.
            _waiting.Remove(key);
            _locked.Remove(key);
        }
    }
}
