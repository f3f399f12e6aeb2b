/*
 * 2D trigger that tags a collider with a type, its owning unit and a role. When a bullet enters a
 * barrier whose unit is a BrokenPropComponent, the prop takes the hit and a hit effect plays at
 * the bullet; the bullet is not disposed here. When this trigger's own unit is a bullet and it
 * touches a StaticBox-tagged collider without a TriggerMono, it plays a hit effect and disposes
 * itself.
 */
using Core;
using Mono;
using UnityEngine;

public class TriggerMono : MonoBehaviour
{
    public TriggerType triggerType;
    public Unit self;
    public RoleComponent roleComponent;
    private TriggerMono _otherTrigger;

    private void OnTriggerEnter2D(Collider2D other)
    {
        _otherTrigger = null;
        if (other.GetComponent<TriggerMono>() != null)
        {
            _otherTrigger = other.GetComponent<TriggerMono>();
            // Only the barrier side handles a bullet meeting a barrier; other type pairs do
            // nothing here.
            if (_otherTrigger.triggerType == TriggerType.Bullet && triggerType == TriggerType.Barrier)
            {
                var bulletComponent = _otherTrigger.self as BulletComponent;
                if (self is BrokenPropComponent)
                {
                    (self as BrokenPropComponent).BeShoot(bulletComponent);
                    Game.Instance.root.GetComponent<ParticleComponent>().Play("Hit", "Hit", Define.effect, bulletComponent.transform.localPosition);
                    return;
                }
            }
        }
        else
        {
            // Reached only for colliders that carry no TriggerMono.
            if (other.gameObject.tag == "StaticBox")
            {
                if (self is BulletComponent)
                {
                    Game.Instance.root.GetComponent<ParticleComponent>().Play("Hit", "Hit", Define.effect, self.transform.localPosition);
                    (self as BulletComponent).Dispose();
                }
            }

        }
    }

    /// <summary>
    /// Stay and exit events are received but do nothing.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
    }

    private void OnTriggerExit2D(Collider2D other)
    {
    }
}
