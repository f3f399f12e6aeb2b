/*
 * Runs a drone that follows its owning role and shoots at the nearest live rival. Awake scales the
 * drone in over one second and sets the cooldown from config and the owner's items. It then loads
 * the sprite and listens for DroneLvUp, which, like Reset, recomputes the cooldown and bullet
 * count. Each frame Update drops targets beyond the owner's warn radius and searches for a new one
 * when needed. It counts the cooldown down and calls Shooting once it passes zero, then eases the
 * drone toward the owner. Dispose removes the event listener.
 */
using Common;
using Core;
using DG.Tweening;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Curse", resource = "Curse")]
    public class CurseComponent : Unit
    {
        private RoleComponent _belongsTo;
        public RoleComponent belongsTo => _belongsTo;
        private RoleComponent _targetRole;
        private BuffConfig _cdBuffConfig;
        private float _CD;
        private float _currentCD;
        private int _bulletCount;
        private Vector3 _firePos;
        private Vector3 _offset;

        [CustomMethod(CustomMethodType.Awake)]
        public async void Awake(Transform transform, RoleComponent roleComponent, Vector3 origin)
        {
            Awake(transform);
            transform.localPosition = origin;
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 1);
            _belongsTo = roleComponent;

            _bulletCount = 1;
            
            // GetCD reads _cdBuffConfig, so buff config 2004 must be loaded before the cooldown is
            // computed.
            _cdBuffConfig = ConfigComponent.Instance.Get<BuffConfig>(2004);
            // Both values start full, so the first shot comes only after one whole cooldown.
            _currentCD = _CD = GetCD();
            // Because Awake is async void, it returns here. The DroneLvUp listener is added only
            // after the bundle loads, so level-ups before then are missed.
            await ResourcesComponent.Instance.LoadBundleAsync(_belongsTo.droneConfig.droneName);
            transform.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesComponent.Instance.GetSprite(
                _belongsTo.droneConfig.droneName, _belongsTo.droneConfig.droneName);
            EventManager.Instance.AddEventListener(CustomEventType.DroneLvUp, AddBuff);
        }

        private void AddBuff(CustomEventArgs eventArgs)
        {
            _CD = GetCD();
            // The bullet count is the owner's count of item 2002 plus one. Shooting only handles
            // 1, 2 and 3, and any other count fires nothing.
            _bulletCount = _belongsTo.TempBagComponent.GetItem(2002).count + 1;
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            if (GamePlayComponent.Instance.gameOver)
            {
                return;
            }

            if (_targetRole != null &&
                Vector3.Distance(_targetRole.transform.localPosition, _belongsTo.transform.localPosition) >
                _belongsTo.GetWarnRadius())
            {
                _targetRole = null;
            }

            // FindTarget can return null, and then nothing fires and the cooldown stays where it
            // is.
            if (_targetRole == null || _targetRole.IsDisposed ||
                _targetRole.roleInfo.isAlive == false)
            {
                _targetRole = FindTarget();
            }

            if (_targetRole != null && !_targetRole.IsDisposed && _targetRole.roleInfo.isAlive)
            {
                // The countdown runs only while there is a live target. The frame that fires does
                // not subtract time, so shots come about one cooldown plus one frame apart.
                if (_currentCD < 0 && _targetRole.roleInfo.isAlive)
                {
                    _currentCD = _CD;
                    Shooting();
                }
                else
                {
                    _currentCD -= Time.deltaTime;
                }
            }

            // A factor of deltaTime × 3 eases the drone toward the owner, with z held at -10.
            transform.position = Vector3.Lerp(transform.position,
                new Vector3(_belongsTo.transform.position.x, _belongsTo.transform.position.y, -10),
                Time.deltaTime * 3);
        }

        private float GetCD()
        {
            // GetCD both writes _CD and returns it.
            _CD = ConfigComponent.Instance.constantConfig.shootCD;
            try
            {
                // Each item 2004 cuts the current value by the buff percentage, so the cuts
                // compound. For example, a base of 1 with value 10 and two items gives 1 → 0.9 →
                // 0.81.
                for (int i = _belongsTo.TempBagComponent.GetItem(2004).count; i > 0; i--)
                {
                    _CD = _CD - (_CD * _cdBuffConfig.value * 0.01f);
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
                throw;
            }

            return _CD;
        }

        public void Reset()
        {
            // This does the same recomputation as the DroneLvUp handler, but it can be called
            // directly.
            _CD = GetCD();
            _bulletCount = _belongsTo.TempBagComponent.GetItem(2002).count + 1;
        }

        [CustomMethod(CustomMethodType.Destroy)]
        public void Destroy()
        {
            // References and the sprite are cleared before pooling, so a reused drone starts
            // without the old owner, target or image.
            _targetRole = null;
            _belongsTo = null;
            transform.GetComponentInChildren<SpriteRenderer>().sprite = null;
            GObjectPool.Instance.Recycle(transform.gameObject);
        }

        /// <summary>
        /// Update calls this as async void without awaiting it, so a burst of 2 or 3 shots plays
        /// out over later frames.
        /// </summary>
        public async void Shooting()
        {
            switch (_bulletCount)
            {
                case 1:
                    // The fire point is taken once per burst, so later shots in the burst leave
                    // from the same point even if the drone has moved.
                    _firePos = transform.localPosition.V2().V3();
                    // A random offset of up to 0.5 on x and y spreads the shots around the target.
                    _offset = new Vector3(RandomHelper.RandomFloat(-0.5f, 0.5f), RandomHelper.RandomFloat(-0.5f, 0.5f), 0);
                    await ComponentHelper.Fetch<BulletComponent, RoleComponent, Vector3, Vector3>(_belongsTo, _firePos,
                        _targetRole.transform.localPosition + _offset, this, Define.effect);
                    break;
                case 2:
                    _firePos = transform.localPosition.V2().V3();
                    _offset = new Vector3(RandomHelper.RandomFloat(-0.5f, 0.5f), RandomHelper.RandomFloat(-0.5f, 0.5f), 0);
                    await ComponentHelper.Fetch<BulletComponent, RoleComponent, Vector3, Vector3>(_belongsTo,
                        _firePos,
                        _targetRole.transform.localPosition + _offset, this, Define.effect);
                    // The target may die or be disposed during the 50 wait, so it is checked again
                    // before each later shot.
                    await TimerComponent.Instance.WaitAsync(50);
                    if (_targetRole != null && _targetRole.roleInfo.isAlive &&
                        !_targetRole.IsDisposed)
                    {
                        _offset = new Vector3(RandomHelper.RandomFloat(-0.5f, 0.5f), RandomHelper.RandomFloat(-0.5f, 0.5f), 0);
                        await ComponentHelper.Fetch<BulletComponent, RoleComponent, Vector3, Vector3>(_belongsTo,
                            _firePos,
                            _targetRole.transform.localPosition + _offset, this, Define.effect);
                    }
                    break;
                case 3:
                    _firePos = transform.localPosition.V2().V3();
                    _offset = new Vector3(RandomHelper.RandomFloat(-0.5f, 0.5f), RandomHelper.RandomFloat(-0.5f, 0.5f), 0);
                    await ComponentHelper.Fetch<BulletComponent, RoleComponent, Vector3, Vector3>(_belongsTo,
                        _firePos,
                        _targetRole.transform.localPosition + _offset, this, Define.effect);
                    await TimerComponent.Instance.WaitAsync(50);
                    if (_targetRole != null && _targetRole.roleInfo.isAlive &&
                        !_targetRole.IsDisposed)
                    {
                        _offset = new Vector3(RandomHelper.RandomFloat(-0.5f, 0.5f), RandomHelper.RandomFloat(-0.5f, 0.5f), 0);
                        await ComponentHelper.Fetch<BulletComponent, RoleComponent, Vector3, Vector3>(_belongsTo,
                            _firePos,
                            _targetRole.transform.localPosition + _offset, this, Define.effect);
                    }

                    await TimerComponent.Instance.WaitAsync(50);
                    if (_targetRole != null && _targetRole.roleInfo.isAlive &&
                        !_targetRole.IsDisposed)
                    {
                        _offset = new Vector3(RandomHelper.RandomFloat(-0.5f, 0.5f), RandomHelper.RandomFloat(-0.5f, 0.5f), 0);
                        await ComponentHelper.Fetch<BulletComponent, RoleComponent, Vector3, Vector3>(_belongsTo,
                            _firePos,
                            _targetRole.transform.localPosition + _offset, this, Define.effect);
                    }

                    break;
            }
        }

        /// <summary>
        /// Returns the nearest live rival inside the warn radius.
        /// </summary>
        private RoleComponent FindTarget()
        {
            // The search starts with the warn radius as the best distance, so only roles strictly
            // inside it qualify, and each closer match narrows the limit. Null, dead and disposed
            // roles are skipped, and so is the owner.
            RoleComponent target = null;
            float nearest = _belongsTo.GetWarnRadius();
            foreach (var item in GamePlayComponent.Instance.allRoleComponents)
            {
                if (item != null && item.roleInfo.isAlive && !item.IsDisposed &&
                    item != _belongsTo && Vector3.Distance(item.transform.localPosition,
                        _belongsTo.transform.localPosition) < nearest)
                {
                    nearest = Vector3.Distance(item.transform.localPosition, _belongsTo.transform.localPosition);
                    target = item;
                }
            }

            return target;
        }

        /// <summary>
        /// The listener is removed here, so a disposed drone no longer reacts to DroneLvUp.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Core.EventManager.Instance.RemoveEventListener(CustomEventType.DroneLvUp, AddBuff);
        }
    }
}
