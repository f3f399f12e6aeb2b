/*
 * Spawns a pickup item at a position with an elastic pop-in, loads its sprite from the item
 * config, and hides and disposes it when eaten; the destroy hook clears the sprite and returns the
 * GameObject to the pool. Awake needs a valid config ID, because Init reads the config straight
 * away.
 */
using System;
using Common;
using Core;
using DG.Tweening;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Prop", resource = "Prop")]
    public class PropComponent : Unit
    {
        private Transform _range;
        private ItemConfig _itemConfig;
        public ItemConfig itemConfig => _itemConfig;
        [CustomMethod]
        public void Awake(Transform transform, int itemConfigID, Vector3 position)
        {
            Awake(transform);
            transform.localPosition = position;
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic);
            // Hands this component to the TriggerMono on the same object.
            transform.GetComponent<TriggerMono>().self = this;
            _itemConfig = Common.ConfigComponent.Instance.Get<ItemConfig>(itemConfigID);
            Init();
        }
        async void Init()
        {
            // The first child is a range marker, shown only for item type 1.
            _range = transform.GetChild(0);
            try
            {
                if (_itemConfig.type == 1)
                {
                    _range.gameObject.SetActive(true);
                }
                else
                {
                    _range.gameObject.SetActive(false);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
            // The renderer stays as it was until the bundle named after prefabName has loaded; the
            // sprite is then read from that bundle under the same name, and the renderer is
            // enabled.
            await ResourcesComponent.Instance.LoadBundleAsync(_itemConfig.prefabName);
            transform.GetComponent<SpriteRenderer>().sprite = ResourcesComponent.Instance.GetSprite(_itemConfig.prefabName, _itemConfig.prefabName);
            transform.GetComponent<SpriteRenderer>().enabled = true;
        }

        public void BeEat()
        {
            transform.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            Dispose();
        }

        [CustomMethod(CustomMethodType.Destroy)]
        public void Destroy()
        {
            // The sprite is cleared before pooling so a reused object shows no stale sprite.
            transform.GetComponent<SpriteRenderer>().sprite = null;
            GObjectPool.Instance.Recycle(transform.gameObject);
        }
    }
}
