using System;
using Mono;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Makes entities that drive a GameObject: T becomes a child entity of parent and its marked
    /// Awake gets (transform, args...).
    /// </summary>
    public static class ComponentHelper
    {
        public static async CTask<T> Fetch<T, A>(A a, Entity parent, Transform parentTransform = null) where T : Entity, new()
        {
            Transform transform = await FetchTransform(typeof(T), parentTransform);
            return Create<T>(parent, transform, a);
        }

        public static async CTask<T> Fetch<T, A, B>(A a, B b, Entity parent, Transform parentTransform = null) where T : Entity, new()
        {
            Transform transform = await FetchTransform(typeof(T), parentTransform);
            return Create<T>(parent, transform, a, b);
        }

        public static async CTask<T> Fetch<T, A, B, C>(A a, B b, C c, Entity parent, Transform parentTransform = null) where T : Entity, new()
        {
            Transform transform = await FetchTransform(typeof(T), parentTransform);
            return Create<T>(parent, transform, a, b, c);
        }

        /// <summary>
        /// For a GameObject the caller already has: no pool, no new parent transform.
        /// </summary>
        public static T Fetch<T>(GameObject gameObject, Entity parent) where T : Entity, new()
        {
            return parent.Attach(new T(), false, new object[] { gameObject.transform });
        }

        /// <summary>
        /// An instance of the prefab named by T's [ResBinding], from GObjectPool, put under
        /// parentTransform (the scene root when null).
        /// </summary>
        private static async CTask<Transform> FetchTransform(Type type, Transform parentTransform)
        {
            object[] bindings = type.GetCustomAttributes(typeof(ResBindingAttribute), false);
            if (bindings.Length == 0)
            {
                throw new InvalidOperationException($"{type.Name} has no [ResBinding] naming its prefab");
            }
            ResBindingAttribute binding = (ResBindingAttribute)bindings[0];
            GameObject gameObject = await GObjectPool.Instance.FetchGObjectAsync(binding.assetBundle, binding.resource);
            gameObject.transform.parent = parentTransform;
            return gameObject.transform;
        }

        private static T Create<T>(Entity parent, Transform transform, params object[] args) where T : Entity, new()
        {
            // The parent may have gone while the prefab was fetched; the instance goes back then.
            if (parent.IsDisposed)
            {
                GObjectPool.Instance.Recycle(transform.gameObject);
                return null;
            }
            object[] awakeArgs = new object[args.Length + 1];
            awakeArgs[0] = transform;
            args.CopyTo(awakeArgs, 1);
            return parent.Attach(new T(), false, awakeArgs);
        }
    }
}
