using System;
using System.Collections.Generic;
using System.Linq;

namespace Core
{
    public enum CustomMethodType
    {
        Awake,
        Update,
        LateUpdate,
        FixedUpdate,
        TransientUpdate,
        Destroy,
    }

    /// <summary>
    /// Marks an entity's lifecycle method; EventSystem finds it by this mark. Awake takes the
    /// arguments given to AddComponent or ComponentHelper.Fetch.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CustomMethodAttribute : Attribute
    {
        public CustomMethodType methodType { get; }

        public CustomMethodAttribute(CustomMethodType methodType = CustomMethodType.Awake)
        {
            this.methodType = methodType;
        }
    }

    /// <summary>
    /// A node of the game's tree: it holds components (one per type) and children, and its marked
    /// methods are called by EventSystem while it is alive.
    /// </summary>
    public class Entity
    {
        public long Id { get; }
        public Entity parent { get; private set; }
        public bool IsDisposed { get; private set; }
        public Dictionary<Type, Entity> Components { get; } = new Dictionary<Type, Entity>();
        public Dictionary<long, Entity> Children { get; } = new Dictionary<long, Entity>();

        private bool _isComponent;

        public Entity()
        {
            Id = IdGenerater.GenerateId();
        }

        // isFromPool is accepted for the callers' sake; entities are always created new.
        public T AddComponent<T>(bool isFromPool = false) where T : Entity, new()
        {
            return Attach(new T(), true, Array.Empty<object>());
        }

        public T AddComponent<T, A>(A a) where T : Entity, new()
        {
            return Attach(new T(), true, new object[] { a });
        }

        public T AddChild<T>(bool isFromPool = false) where T : Entity, new()
        {
            return Attach(new T(), false, Array.Empty<object>());
        }

        public T GetComponent<T>() where T : Entity
        {
            return Components.TryGetValue(typeof(T), out Entity component) ? (T)component : null;
        }

        public void RemoveComponent<T>() where T : Entity
        {
            GetComponent<T>()?.Dispose();
        }

        internal T Attach<T>(T entity, bool isComponent, object[] args) where T : Entity
        {
            if (isComponent)
            {
                if (Components.ContainsKey(entity.GetType()))
                {
                    throw new InvalidOperationException($"{GetType().Name} already has a {entity.GetType().Name}");
                }
                Components.Add(entity.GetType(), entity);
            }
            else
            {
                Children.Add(entity.Id, entity);
            }
            entity._isComponent = isComponent;
            entity.parent = this;
            EventSystem.Instance.Register(entity);
            EventSystem.Instance.Awake(entity, args);
            return entity;
        }

        /// <summary>
        /// Order: mark disposed, dispose children, then components, run the own Destroy methods,
        /// then leave the parent. A second call does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;

            foreach (Entity child in Children.Values.ToArray())
            {
                child.Dispose();
            }
            foreach (Entity component in Components.Values.ToArray())
            {
                component.Dispose();
            }

            EventSystem.Instance.Destroy(this);

            if (parent != null)
            {
                if (!_isComponent)
                {
                    parent.Children.Remove(Id);
                }
                else if (parent.Components.TryGetValue(GetType(), out Entity component) && component == this)
                {
                    parent.Components.Remove(GetType());
                }
                parent = null;
            }
        }
    }

    /// <summary>
    /// The root entity of the game, Game.Instance.root.
    /// </summary>
    public sealed class Scene : Entity
    {
    }
}
