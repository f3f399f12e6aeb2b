// Stand-in for the Unity engine: objects, the GameObject/Transform scene graph and MonoBehaviour lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _instanceId = System.Threading.Interlocked.Increment(ref _nextId);
        private string _name = "";
        internal bool _destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _instanceId;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => _instanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);

        public static void Destroy(Object obj, float t = 0f) => EngineLoop.Destroy(obj, t);
        /// <summary>
        /// The body is empty, as this stub loads no scenes from which an object would need to
        /// survive. Unity marks the object to be kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal Object ShallowClone()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = System.Threading.Interlocked.Increment(ref _nextId);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        // Every GameObject of the scene (asset templates excluded), in creation order.
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        internal bool _isAsset;
        private bool _activeSelf = true;

        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag is not defined in the
        /// project's tag list. CompareTag is therefore only a plain string comparison.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            EngineLoop.Install();
            this.name = name;
            _isAsset = asset;
            transform = new Transform();
            transform._gameObject = this;
            _components.Add(transform);
            if (!asset) All.Add(this);
        }

        internal void SetActiveRaw(bool value) => _activeSelf = value;

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    GameObject g = t._gameObject;
                    if (!g._activeSelf || g._destroyed || (g._isAsset && t.parent == null)) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            if (value)
            {
                _activeSelf = true;
                if (activeInHierarchy) Lifecycle.Activate(this);
            }
            else
            {
                if (activeInHierarchy) Lifecycle.Deactivate(this);
                _activeSelf = false;
            }
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) Lifecycle.Awaken(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && c is T t) return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform._children)
            {
                T found = child._gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        private void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform._children) child._gameObject.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t._gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;

        // Engine-side reaction of built-in components to Awake/OnEnable/OnDisable (e.g. play on awake).
        internal virtual void EngineMessage(string message) { }

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set
            {
                if (_gameObject != null) _gameObject.name = value;
                else base.name = value;
            }
        }
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (_gameObject != null && _awoken && _gameObject.activeInHierarchy)
                {
                    Lifecycle.Call(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal bool _started;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        // Same as the parent chain of TRS matrices applied to p.
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? q : _parent.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = _parent == null ? p : _parent.InverseTransformPoint(p);
            q = Quaternion.Inverse(_localRotation) * (q - _localPosition);
            return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            for (Transform t = p; t != null; t = t._parent)
            {
                if (t == this) throw new InvalidOperationException("A transform cannot be parented to its own child.");
            }
            bool wasActive = _gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (_parent != null) EngineLoop.RemoveRef(_parent._children, this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = _gameObject.activeInHierarchy;
            if (wasActive && !isActive) Lifecycle.Deactivate(_gameObject);
            else if (!wasActive && isActive) Lifecycle.Activate(_gameObject);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t._children)
                {
                    if (!c._gameObject._destroyed && c._gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        internal void CopyLocal(Transform from)
        {
            _localPosition = from._localPosition;
            _localRotation = from._localRotation;
            _localScale = from._localScale;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Lifecycle.Call(so, "Awake");
            Lifecycle.Call(so, "OnEnable");
            return so;
        }
    }

    // Finds and calls the magic methods of MonoBehaviours (and ScriptableObjects) by reflection.
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), (MethodInfo, int)> _methods = new Dictionary<(Type, string), (MethodInfo, int)>();

        private static (MethodInfo, int) Method(Type type, string name)
        {
            lock (_methods)
            {
                if (_methods.TryGetValue((type, name), out var found)) return found;
                MethodInfo mi = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract);
                    if (mi != null) break;
                }
                found = (mi, mi?.GetParameters().Length ?? 0);
                _methods[(type, name)] = found;
                return found;
            }
        }


        internal static void Call(Object o, string name, object arg = null)
        {
            if (o is Component c) c.EngineMessage(name);
            if (!(o is MonoBehaviour) && !(o is ScriptableObject)) return;
            var (mi, count) = Method(o.GetType(), name);
            if (mi == null) return;
            try
            {
                mi.Invoke(o, count == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // Awake then OnEnable for one component of an active object.
        internal static void Awaken(Component c)
        {
            if (c._awoken) return;
            c._awoken = true;
            Call(c, "Awake");
            if (c is Behaviour b)
            {
                if (b.enabled && !b._destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
                EngineLoop.Track(b);
            }
        }

        // The object just became active in the hierarchy: wake or enable everything below it that is active.
        internal static void Activate(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (Component c in go._components.ToList())
            {
                if (c._destroyed) continue;
                if (c._awoken)
                {
                    if (c is Behaviour b && b.enabled) Call(b, "OnEnable");
                }
                else
                {
                    Awaken(c);
                }
            }
            foreach (Transform child in go.transform._children.ToList()) Activate(child._gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (Component c in go._components.ToList())
            {
                if (c is Behaviour b && b._awoken && b.enabled && !b._destroyed) Call(b, "OnDisable");
            }
            foreach (Transform child in go.transform._children.ToList()) Deactivate(child._gameObject);
        }
    }
}
