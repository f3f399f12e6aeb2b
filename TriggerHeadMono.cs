/*
 * Trigger handler on a role's head collider that reacts to other TriggerMono colliders by their
 * type. Barriers are ignored. A bullet from another role plays a blood effect, calls BeShooting
 * and disposes the bullet. A prop is passed to Eat. Colliders without a TriggerMono are ignored.
 */
using Core;
using Mono;
using UnityEngine;

public class TriggerHeadMono : MonoBehaviour
{
    public RoleComponent roleComponent;
    private TriggerMono _otherTrigger;

    private void OnTriggerEnter2D(Collider2D other)
    {
        _otherTrigger = null;
        if (other.GetComponent<TriggerMono>() != null)
        {
            _otherTrigger = other.GetComponent<TriggerMono>();
            switch (_otherTrigger.triggerType)
            {
                case TriggerType.Barrier:
                    break;
                case TriggerType.Bullet:
                    // A role's own bullets pass through its head.
                    if (_otherTrigger.roleComponent == roleComponent)
                    {
                        break;
                    }
                    LogHelper.Log("被击中");
                    var bulletComponent = _otherTrigger.self as BulletComponent;
                    // If the bullet trigger's unit is not a BulletComponent, the hit is only
                    // logged.
                    if (bulletComponent != null)
                    {
                        Game.Instance.root.GetComponent<ParticleComponent>().Play("Blood","Blood",Define.effect, bulletComponent.transform.position);
                        roleComponent.BeShooting(bulletComponent);
                        bulletComponent.Dispose();
                    }
                    break;
                case TriggerType.Prop:
                    // The cast gives null when self is not a PropComponent, and Eat receives that
                    // null.
                    roleComponent.Eat(_otherTrigger.self as PropComponent);
                    break;
            }

        }
    }
}
