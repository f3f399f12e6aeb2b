// Stand-in for the Unity engine: the player loop driven by the host, main-loop SynchronizationContext, Time, Input and Screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    // Not Unity API: the host and the tests call Step once per frame.
    public static class EngineLoop
    {
        private static readonly MainLoopContext _context = new MainLoopContext();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        private static readonly List<(Object obj, float at)> _pendingDestroy = new List<(Object, float)>();

        internal static void Install()
        {
            if (SynchronizationContext.Current != _context) SynchronizationContext.SetSynchronizationContext(_context);
        }

        internal static void Track(Behaviour b)
        {
            if (b is MonoBehaviour m) Behaviours.Add(m);
            else if (b is Collider2D c) Colliders.Add(c);
        }

        public static void Step(float deltaTime = 1f / 60f)
        {
            Install();
            Time.Advance(deltaTime);
            Input.NextFrame();
            _context.RunPending();
            MonoBehaviour[] snapshot = Behaviours.ToArray();
            foreach (MonoBehaviour b in snapshot)
            {
                if (!b._started && Live(b))
                {
                    b._started = true;
                    Lifecycle.Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in snapshot)
            {
                if (b._started && Live(b)) Lifecycle.Call(b, "Update");
            }
            foreach (MonoBehaviour b in snapshot)
            {
                if (b._started && Live(b)) Lifecycle.Call(b, "LateUpdate");
            }
            // Trigger messages are sent here after LateUpdate, and FixedUpdate is never called.
            // Unity sends trigger messages from its physics step, which runs before Update in a
            // frame.
            Physics2D.DetectTriggers();
            FlushDestroy();
        }

        private static bool Live(Behaviour b) => !b._destroyed && b.enabled && b.gameObject.activeInHierarchy;

        // Destroys every GameObject, clears the loop and resets the clock and input.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.All.ToList())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            GameObject.All.Clear();
            Behaviours.Clear();
            Colliders.Clear();
            _pendingDestroy.Clear();
            _context.Clear();
            Physics2D.ClearContacts();
            Time.Reset();
            Input.Reset();
            Install();
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null) && !obj._destroyed) _pendingDestroy.Add((obj, Time.time + delay));
        }

        private static void FlushDestroy()
        {
            for (int i = 0; i < _pendingDestroy.Count; i++)
            {
                if (_pendingDestroy[i].at > Time.time) continue;
                Object obj = _pendingDestroy[i].obj;
                _pendingDestroy.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Lifecycle.Deactivate(go);
                if (go.transform._parent != null) RemoveRef(go.transform._parent._children, go.transform);
                go.transform._parent = null;
                DestroyTree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b._awoken && b.enabled && c.gameObject.activeInHierarchy) Lifecycle.Call(b, "OnDisable");
                Forget(c);
                RemoveRef(c.gameObject._components, c);
            }
            else
            {
                if (obj is ScriptableObject) Lifecycle.Call(obj, "OnDestroy");
                obj._destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform._children.ToList()) DestroyTree(child._gameObject);
            foreach (Component c in go._components.ToList()) Forget(c);
            go._destroyed = true;
            RemoveRef(GameObject.All, go);
        }

        // By reference: Unity equality makes every destroyed object equal to null and to each other.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        private static void Forget(Component c)
        {
            if (c._destroyed) return;
            if (c is Behaviour b && b._awoken) Lifecycle.Call(b, "OnDestroy");
            c._destroyed = true;
            if (c is MonoBehaviour m) RemoveRef(Behaviours, m);
            if (c is Collider2D col) RemoveRef(Colliders, col);
        }

        private sealed class MainLoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            // Runs what was posted before this frame; what those callbacks post runs next frame.
            internal void RunPending()
            {
                int count = _queue.Count;
                for (int i = 0; i < count && _queue.TryDequeue(out var item); i++)
                {
                    try
                    {
                        item.Item1(item.Item2);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            internal void Clear() => _queue.Clear();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This advances by the same simulated step as time, not by wall-clock time as it does in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0;
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>(), _released = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _downThisFrame = new HashSet<KeyCode>(), _upThisFrame = new HashSet<KeyCode>();

        // Not Unity API: the host presses and releases keys and mouse buttons; the edge shows in the next frame.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && _held.Add(key)) _pressed.Add(key);
            else if (!down && _held.Remove(key)) _released.Add(key);
        }

        /// <summary>
        /// The host can set this here, but in Unity mousePosition is read-only and follows the real
        /// pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _downThisFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _upThisFrame.Contains(key);

        internal static void NextFrame()
        {
            _downThisFrame = new HashSet<KeyCode>(_pressed);
            _upThisFrame = new HashSet<KeyCode>(_released);
            _pressed.Clear();
            _released.Clear();
        }

        internal static void Reset()
        {
            _held.Clear();
            _pressed.Clear();
            _released.Clear();
            _downThisFrame.Clear();
            _upThisFrame.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1080 by 1920 in this stub, whereas Unity reports the actual
        /// screen or window size.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    /// <summary>
    /// This holds only a subset of Unity's KeyCode members.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
