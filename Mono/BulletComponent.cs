/*
 * Runs a projectile fired for a role. Awake places it at the start point, faces it toward the
 * target and records the owner on its trigger. It also sets the attack to the config base attack
 * plus the owner's bonus, clears the trail and plays one of four sounds. Update moves the bullet
 * in a straight line and disposes it once it is more than 300 from where it started. Destroy waits
 * before returning it to the pool.
 */
using Common;
using Core;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Bullet", resource = "Bullet")]
    public class BulletComponent : Unit
    {
        private RoleComponent _belongsTo;
        public RoleComponent belongsTo => _belongsTo;

        private float _range;
        private Vector3 _direction;
        private Vector3 _origin;
        
        private float _attack;
        public float attack =>_attack;
        [CustomMethod(CustomMethodType.Awake)]
        public void Awake(Transform transform, RoleComponent roleComponent, Vector3 position, Vector3 targetPosition)
        {
            Awake(transform);
            transform.GetComponent<TriggerMono>().self = this;
            transform.localPosition = _origin = position;
            // The rotation uses the raw vector, but the direction is normalized, so speed does not
            // depend on how far away the target was.
            transform.rotation = Quaternion.LookRotation(targetPosition - position);
            _direction = (targetPosition - position).normalized;
            _range = 300;
            _belongsTo = transform.GetComponent<TriggerMono>().roleComponent = roleComponent;
            _attack = ConfigComponent.Instance.constantConfig.baseAttack + _belongsTo.roleInfo.attackAdd;
            // A reused bullet would otherwise draw a trail from its last position.
            transform.GetComponent<TrailRenderer>().Clear();
            // Each value from 0 to 3 plays a different carpet footstep clip, and any other value
            // plays nothing.
            switch (RandomHelper.RandomInt(0,4))
            {
                case 0:
                    AudioComponent.Instance.PlayEffect("footstep_carpet_000", transform.position);
                    break;
                case 1:
                    AudioComponent.Instance.PlayEffect("footstep_carpet_001", transform.position);
                    break;
                case 2:
                    AudioComponent.Instance.PlayEffect("footstep_carpet_002", transform.position);
                    break;
                case 3:
                    AudioComponent.Instance.PlayEffect("footstep_carpet_003", transform.position);
                    break;
                default:
                    break;
            }
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            // The bullet moves 60 units per second along the fixed direction. The range test
            // compares localPosition against _origin, which was stored in local space.
            transform.position += _direction * Time.deltaTime * 60;
            if (Vector3.Distance(transform.localPosition, _origin) > _range)
            {
                Dispose();
            }
        }
        
        [CustomMethod(CustomMethodType.Destroy)]
        public async void Destroy()
        {
            // The recycle is delayed by 100 timer units after disposal.
            await TimerComponent.Instance.WaitAsync(100);
            GObjectPool.Instance.Recycle(transform.gameObject);
        }
    }
}
