/*
 * Serves as the base for pooled objects tied to a Transform. Awake(Transform) stores the transform
 * and resets local position to zero and scale to one, so subclasses must set their own placement
 * afterwards.
 */
using Core;
using UnityEngine;

namespace Mono
{
    /// <summary>
    /// 子弹，碎片
    /// </summary>
    public class Unit : Entity
    {
        private Transform _transform;
        public Transform transform => _transform;

        protected void Awake(Transform transform)
        {
            _transform = transform;
            _transform.localPosition = Vector3.zero;
            _transform.localScale = Vector3.one;
        }
    }
}
