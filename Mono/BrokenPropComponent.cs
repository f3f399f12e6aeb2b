/*
 * Runs a destructible prop that shrinks each time a bullet hits it and is removed once it is small
 * enough. Awake places and scales the prop, links its trigger back to this unit, reads its item
 * config and starts loading its sprite. BeShoot lowers the scale by 0.2 per hit and releases the
 * map barrier at two thresholds. While the prop survives, a hit also starts a short shake that
 * ends back at the stored origin. Destroy returns the GameObject to the pool.
 */
using Core;
using Common;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "BrokenProp", resource = "BrokenProp")]
    public class BrokenPropComponent : Unit
    {
        private ItemConfig _itemConfig;
        public ItemConfig itemConfig { get => _itemConfig; }
        private Vector3 _origin;
        private TimerEntity _timerEntity;

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake(Transform transform, int itemConfigID, Vector3 position, Vector3 scale)
        {
            Awake(transform);
            // The spawn position is kept in _origin so the shake timer can put the prop back
            // exactly where it started.
            transform.localPosition = _origin = position;
            transform.localScale = scale;
            transform.GetComponent<TriggerMono>().self = this;
            _itemConfig = ConfigComponent.Instance.Get<ItemConfig>(itemConfigID);
            Init();
        }

        /// <summary>
        /// This runs as async void, so Awake returns before the sprite is loaded. The renderer is
        /// enabled only once the sprite is assigned.
        /// </summary>
        private async void Init()
        {
            await ResourcesComponent.Instance.LoadBundleAsync(_itemConfig.prefabName);
            transform.GetComponent<SpriteRenderer>().sprite =
                ResourcesComponent.Instance.GetSprite(_itemConfig.prefabName, _itemConfig.prefabName);
            transform.GetComponent<SpriteRenderer>().enabled = true;
        }

        public void BeShoot(BulletComponent bulletComponent)
        {
            float currentValue = transform.localScale.x;
            float newValue = currentValue - 0.2f;
            // For example, a scale of 1.5 drops to 1.3 and the prop survives, while 1.1 drops to
            // 0.9 and the prop is removed. The removal branch does not dispose the bullet.
            if (newValue <= 1)
            {
                transform.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                GamePlayComponent.Instance.rectMapComponent.DelBarrier(transform.localPosition);
                if (_timerEntity != null)
                {
                    _timerEntity.Dispose();
                    _timerEntity = null;
                }

                Dispose();
            }
            else
            {
                // This fires only on the hit that crosses 2, such as 2.1 to 1.9, so the barrier
                // call with true happens once.
                if (currentValue > 2 && newValue <= 2 && newValue > 1)
                {
                    GamePlayComponent.Instance.rectMapComponent.DelBarrier(transform.localPosition, true);
                }

                transform.localScale = new Vector3(newValue, newValue, newValue);
                bulletComponent.Dispose();
                // Only one shake runs at a time. The first callback puts the prop back at _origin
                // and clears the field, so a later hit can start a new shake. The other callback
                // moves the prop up to 0.2 from _origin on x and y and keeps z.
                if (_timerEntity == null)
                {
                    _timerEntity = TimerComponent.Instance.AddTimer(30, () =>
                    {
                        transform.localPosition = _origin;
                        _timerEntity = null;
                    }, 7, () =>
                    {
                        float randomX = RandomHelper.RandomFloat(-0.2f, 0.2f);
                        float randomY = RandomHelper.RandomFloat(-0.2f, 0.2f);
                        transform.localPosition =
                            new Vector3(_origin.x + randomX, _origin.y + randomY,
                                transform.localPosition.z);
                    });
                }
            }
        }

        [CustomMethod(CustomMethodType.Destroy)]
        public void Destroy()
        {
            GObjectPool.Instance.Recycle(transform.gameObject);
        }
    }
}
