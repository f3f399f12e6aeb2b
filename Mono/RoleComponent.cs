/*
 * Drives one role, player or computer, across a square cell grid and keeps its combat state.
 * Movement is a queue of direction orders: player touches arrive through the touch listener,
 * computer paths through AddAIOrder, and both feed AddOrder, which splits any change of direction
 * into quarter turns. Each LateUpdate refreshes the current cell and calls DealOrder, which
 * starts, turns or stops the role through PrepareTurn and PrepareStop; Move then advances the
 * position, follows an arc through the transition cell with SmoothTurn and ends at StopMove. The
 * trail's remaining time serves as health: hits, neutral-zone damage, kills and eaten props change
 * it, speed is recomputed from it, and reaching zero leads to Die, which respawns the role or
 * disposes it depending on the game mode.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Common;
using Model;

namespace Mono
{
    [ResBinding(assetBundle = "Role", resource = "Role")]
    public class RoleComponent : Unit
    {
        /// <summary>
        /// Order queue: index 0 is the order being carried out and index 1 the next one. DealOrder,
        /// Move, PrepareTurn and PrepareStop read these two slots and remove the head when a turn
        /// or stop begins. A None order at the tail ends the queue, and AddOrder(InputDirection,
        /// int) accepts nothing more after it.
        /// </summary>
        private List<BehaviorOrder> _orders;
        /// <summary>
        /// Returns the live list rather than a copy, so a caller that changes it changes the queue
        /// DealOrder reads.
        /// </summary>
        public List<BehaviorOrder> orders { get { return _orders; } }

        private List<Vector3Int> _turnCelPos;

        /// <summary>
        /// World-space step per unit of speed and time; Move adds _direction * deltaTime * speed
        /// each frame. Zero means the role is not moving, and DealOrder zeroes it when the queue
        /// empties.
        /// </summary>
        private Vector3 _direction = Vector3.zero;

        /// <summary>
        /// Heading of the role. It is None while idle, which is how DealOrder recognises a start
        /// from rest; PrepareTurn and PrepareStop copy the new head order's direction into it.
        /// </summary>
        private InputDirection _currentInputDir = InputDirection.None;
        public InputDirection currentInputDir { get { return _currentInputDir; } }

        /// <summary>
        /// Cell in which the current turn is drawn as an arc. PrepareTurn sets it to the next cell
        /// ahead, StopMove puts back this same starting value, and Move only calls SmoothTurn while
        /// the role's cell equals it.
        /// </summary>
        private Vector3Int _transitionCellPos = new Vector3Int(999, 999, 999);

        /// <summary>
        /// Cell where the current turn or stop ends; StopMove copies it into _currentCellPos.
        /// </summary>
        private Vector3Int _targetCellPos;

        /// <summary>
        /// Cell the role occupies, refreshed from the world position at the start of every
        /// LateUpdate and overwritten with the transition or target cell during turns and stops.
        /// </summary>
        private Vector3Int _currentCellPos;
        public Vector3Int currentCellPos { get { return _currentCellPos; } }


        /// <summary>
        /// World position of _targetCellPos, the cell position plus the map offset. Move ends a
        /// stop once the role comes within 0.1 of it or passes it along the heading.
        /// </summary>
        private Vector3 _targetWorldPos;

        /// <summary>
        /// Pivot of the turn arc: the midpoint between the current cell's and the target cell's
        /// world positions.
        /// </summary>
        private Vector3 _centerWorldPos;

        /// <summary>
        /// Set on every SmoothTurn frame; the first Move frame outside the transition cell sees it,
        /// clears it and straightens the direction vector.
        /// </summary>
        private bool _inSmoothTurn;

        /// <summary>
        /// When set, the next StopMove does a full reset: it clears the trail points, the order
        /// queue, the direction and the heading. Destroy, Die, Resurrection and the blocked-ahead
        /// stop in Move set it.
        /// </summary>
        private bool _isHideTrail;

        /// <summary>
        /// True from PrepareTurn until the turn completes; while set, DealOrder prepares no further
        /// turn and CloseEdgeDirection returns no edges.
        /// </summary>
        private bool _inTurn;
        public bool inTurn { get { return _inTurn; } }

        /// <summary>
        /// Scratch values for SmoothTurn: the new position's coordinates, the current angle around
        /// the pivot and the angle step, the angles in degrees.
        /// </summary>
        private float _x;
        private float _y;
        private float _lastAngle;
        private float _angle;

        /// <summary>
        /// Sign of the arc step in SmoothTurn, +1 or -1, chosen by PrepareTurn from the two
        /// directions of the turn.
        /// </summary>
        private int _turn = 1;



        // 礼貌遥控器配置
        private RemoteControlConfig _remoteControlConfig;
        public RemoteControlConfig remoteControlConfig { get { return _remoteControlConfig; } }

        // 机甲配置
        private DroneConfig _droneConfig;
        public DroneConfig droneConfig { get { return _droneConfig; } }

        // 角色信息
        private RoleInfo _roleInfo;
        public RoleInfo roleInfo { get { return _roleInfo; } }

        // 临时获取的Buff信息
        private TempBagComponent _tempBagComponent;
        public TempBagComponent TempBagComponent { get { return _tempBagComponent; } }

        // 角色的行为树
        private BehaviorDesigner.Runtime.BehaviorTree _behaviorTree;
        public BehaviorDesigner.Runtime.BehaviorTree behaviorTree { get { return _behaviorTree; } }

        // 角色的轨迹
        private TrailComponent _trailComponent;
        public TrailComponent trailComponent { get { return _trailComponent; } }

        // 角色的诅咒视图
        private CurseComponent _curseComponent;
        public CurseComponent curseComponent { get { return _curseComponent; } }

        // 角色的高度
        private Vector2 _height;
        /// <summary>
        /// Holds the negated remote-control height; Awake sets it after InitWith, whose synchronous
        /// part has already loaded the config.
        /// </summary>
        public Vector2 height { get { return _height; } }

        //是否为敌人
        private bool _isEnemy;
        public bool isEnemy { get { return _isEnemy; } }

        //角色的攻击范围
        private float _radius;

        //当前的目标
        public RoleComponent currentRoleTarget;

        //当前的道具目标，优先夺取但是可能会转向攻击
        public PropComponent currentPropTarget;

        //确定要吃的东西
        public PropComponent nextPropTarget;

        //最后被哪个玩家击杀
        private List<RoleComponent> _beHitRoleComponents;
        /// <summary>
        /// Roles that have shot this one; BeShooting prunes null, dead or disposed shooters on each
        /// hit and adds each shooter only once.
        /// </summary>
        public List<RoleComponent> beHitRoleComponents { get { return _beHitRoleComponents; } }

        //角色警示范围
        private float _warnRadius;

        //角色退避范围
        private float _retreatRadius;

        //摄像机角度
        private float _cameraFOV;

        //角色死亡CD
        private bool _beScourgeCD;

        //智能度
        public float intelligence = 1;

        /// <summary>
        /// Point one direction step behind the role while it moves straight, and exactly the target
        /// once it stops; Move and StopMove keep it in step with the position.
        /// </summary>
        public Vector3 followPos = Vector3.zero;

        #region Public

        /// <summary>
        /// Has to run before the other members are used: it creates the order and attacker lists
        /// and the temp bag, builds the role info and calls InitWith. InitWith is async, but its
        /// code up to the first await runs at once, so _remoteControlConfig is already set when the
        /// height line below reads it.
        /// </summary>
        [CustomMethod(CustomMethodType.Awake)]
        public void Awake(Transform transform, bool isEnemy)
        {
            Awake(transform);

            _orders = new List<BehaviorOrder>();
            _beHitRoleComponents = new List<RoleComponent>();

            _tempBagComponent = AddComponent<TempBagComponent, bool>(false);

            // Players get the stored player name and the touch listener; computer roles get a
            // random localized name and no listener. Destroy removes the listener under the same
            // condition.
            if (!isEnemy)
            {
                // 玩家
                _roleInfo = new RoleInfo(false, Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.playerName,
                    ConfigComponent.Instance.constantConfig.maxTrailTime, ConfigComponent.Instance.constantConfig.levelExpLookup[0]);

                Core.Singleton<EventManager>.Instance.AddEventListener(CustomEventType.OnTouchMove, OnTouchMove);
            }
            else
            {
                // 电脑
                _roleInfo = new RoleInfo(true, LanguageHelper.GetLanguage(RandomHelper.RandomInt(1028, 1063)),
                    ConfigComponent.Instance.constantConfig.maxTrailTime, ConfigComponent.Instance.constantConfig.levelExpLookup[0]);
            }

            // Sets _isEnemy, speed, configs, the trail and, for computer roles, the behaviour
            // tree; the sprite and current cell are only filled in after its awaits complete.
            InitWith(isEnemy);

            _height = new Vector2(0, -_remoteControlConfig.height);

            // Half a cell's height; SmoothTurn uses it as the radius of the arc around
            // _centerWorldPos.
            _radius = GamePlayComponent.Instance.rectMapComponent.grid.cellSize.y / 2;

            // Name labels are only created while Define.AIModel is off.
            if (!Define.AIModel)
            {
                // 生成名字
                GameUIComponent.instance.GenerateUsernameComponent(this);
            }
        }

        [CustomMethod(CustomMethodType.LateUpdate)]
        public void LateUpdate()
        {
            // The cell is recomputed from the position before DealOrder, so the turn and block
            // checks see where the role is on this frame.
            _currentCellPos = GamePlayComponent.Instance.rectMapComponent.WorldToCell(transform.position);
            DealOrder();

            // Once the curse view reports itself disposed the reference is dropped, so
            // GenerateCurse will fetch a new one.
            if (_curseComponent != null && _curseComponent.IsDisposed)
            {
                _curseComponent = null;
            }

            // 设置摄像机视野
            if (!isEnemy)
            {
                // Only the player's role drives the camera; GetCameraFOV returns a cached value
                // that is computed only while it is zero.
                CameraComponent.Instance.SetFOV(GetCameraFOV());
            }
        }

        [CustomMethod(CustomMethodType.Destroy)]
        public void Destroy()
        {
            // Teardown order: listener, movement reset, behaviour tree, curse view, bag, trail,
            // sprite, then the object goes back to the pool.
            if (!isEnemy)
            {
                Core.Singleton<EventManager>.Instance.RemoveEventListener(CustomEventType.OnTouchMove, OnTouchMove);
            }

            // The flag makes StopMove below do the full reset and clear the trail points; StopMove
            // uses the trail renderer, so it has to run before the trail is disposed.
            _isHideTrail = true;

            StopMove();

            if (_behaviorTree != null)
            {
                // Removes only the BehaviorTree component InitWith added, leaving the pooled
                // GameObject itself in place.
                UnityEngine.Object.Destroy(_behaviorTree.gameObject.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>());
            }
            _behaviorTree = null;


            // 清空诅咒视图
            if (_curseComponent != null && !_curseComponent.IsDisposed)
            {
                _curseComponent.Dispose();
            }
            _curseComponent = null;


            _tempBagComponent.Dispose();
            _tempBagComponent = null;

            _trailComponent.Dispose();
            _trailComponent = null;

            // The sprite is cleared before recycling so the pooled object does not keep this
            // role's remote-control sprite.
            transform.GetComponentInChildren<SpriteRenderer>().sprite = null;

            GObjectPool.Instance.Recycle(transform.gameObject);
        }

        #endregion

        #region private

        /// <summary>
        /// Computer roles draw random remote-control and drone configs and get a behaviour tree
        /// whose shared roleComponent variable points to this role; players use the ids saved in
        /// their base data. Both kinds take the trail component from the TrailRenderer's object.
        /// Because the method is async void, Awake cannot wait for it: the behaviour tree, sprite
        /// and final cell are set only when the asset loads finish.
        /// </summary>
        private async void InitWith(bool isEnemy)
        {
            _isEnemy = isEnemy;
            _roleInfo.speed = ConfigComponent.Instance.constantConfig.defaultMoveSpeed;
            if (isEnemy)
            {
                _remoteControlConfig = ConfigComponent.Instance.Get<RemoteControlConfig>(DropHelper.Drop(DropShopType.RemoteControl));
                _droneConfig = ConfigComponent.Instance.Get<DroneConfig>(DropHelper.Drop(DropShopType.Drone));
                _trailComponent = ComponentHelper.Fetch<TrailComponent>(transform.GetComponent<TrailRenderer>().gameObject, this);


                // 将行为树组件添加到对象上
                var behaviorTreeConfig = (await ObjectPool.Instance.FetchObjectAsync("PlayerBehavior",
                    "PlayerBehavior")) as BehaviorDesigner.Runtime.ExternalBehaviorTree;
                _behaviorTree = transform.gameObject.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
                _behaviorTree.ExternalBehavior = behaviorTreeConfig;
                // Assigning this to the shared-variable type goes through a conversion, so the
                // tree's tasks can read this role through the variable.
                BehaviorDesigner.Runtime.SharedRoleComponent sharedRoleComponent = this;
                _behaviorTree.SetVariable("roleComponent", sharedRoleComponent);
            }
            else
            {
                _remoteControlConfig = ConfigComponent.Instance.Get<RemoteControlConfig>(Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.remoteControlID);
                _droneConfig = ConfigComponent.Instance.Get<DroneConfig>(Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.droneID);
                _trailComponent = ComponentHelper.Fetch<TrailComponent>(transform.GetComponent<TrailRenderer>().gameObject, this);
            }

            // Emission starts here for both kinds of role; Die turns it off and Death turns it
            // back on after a respawn.
            _trailComponent.trailRenderer.emitting = true;


            // The bundle named by the config has to be loaded before GetSprite can read the sprite
            // from it.
            await ResourcesComponent.Instance.LoadBundleAsync(_remoteControlConfig.controlName);
            transform.GetComponentInChildren<SpriteRenderer>().sprite =
                ResourcesComponent.Instance.GetSprite(_remoteControlConfig.controlName, _remoteControlConfig.controlName);

            // Computed again once the loads complete; until then LateUpdate keeps it current.
            _currentCellPos = GamePlayComponent.Instance.rectMapComponent.WorldToCell(transform.position);
        }

        /// <summary>
        /// 监听玩家的操作
        /// </summary>
        /// <param name="eventArgs"></param>
        private void OnTouchMove(CustomEventArgs eventArgs)
        {
            // Two arguments carry the direction and the clockwise sign used for half turns; one
            // argument means clockwise (1). Any other count is ignored.
            if (eventArgs.Args.Length == 2)
            {
                AddOrder((InputDirection)eventArgs.Args[0], (int)eventArgs.Args[1]);
            }
            else if (eventArgs.Args.Length == 1)
            {
                AddOrder((InputDirection)eventArgs.Args[0], 1);
            }
        }

        #region 移动

        /// <summary>
        /// 处理指令
        /// </summary>
        private void DealOrder()
        {
            // After the game ends nothing moves; position and orders are left as they are.
            if (GamePlayComponent.Instance.gameOver)
            {
                return;
            }

            // A dead role stands still but keeps its direction and turn, so a revival moves on.
            if (!_roleInfo.isAlive)
            {
                return;
            }

            // With no orders the role halts where it is, without snapping to a cell centre.
            if (_orders.Count == 0)
            {
                if (_direction != Vector3.zero)
                {
                    _direction = Vector3.zero;
                }
                return;
            }

            // Start from rest (heading None): the heading is set directly with no arc, and Move
            // then drives the role straight under orders[0].
            if (_currentInputDir == InputDirection.None && _orders[0].inputDirection != InputDirection.None)
            {
                // 开始移动，前方受阻则放弃所有指令
                if (IsMoveStop(_orders[0].inputDirection))
                {
                    _orders.Clear();
                    return;
                }

                _direction = RectMapHelper.GetDirectionVector(_orders[0].inputDirection);
                _currentInputDir = _orders[0].inputDirection;
            }
            else if (_orders.Count > 1)
            {
                // A next order equal to the current heading is redundant, so the head is dropped;
                // the role does not move on this frame and resumes on the next one.
                if (_currentInputDir == _orders[1].inputDirection)
                {
                    _orders.RemoveAt(0);
                    return;
                }

                // A None next order starts a stop at the next cell ahead, since PrepareStop runs
                // without the flag.
                if (_orders[1].inputDirection == InputDirection.None)
                {
                    PrepareStop();
                }
                else if (!_inTurn)
                {
                    // 转弯方向受阻则只保留当前指令
                    if (IsTurnStop(_orders[1].inputDirection) && !GamePlayComponent.Instance.rectMapComponent.IsBarrier(_currentCellPos))
                    {
                        // Only index 0 survives, so the role keeps going straight. The block check
                        // is skipped while the role's own cell is a barrier.
                        _orders.RemoveRange(1, _orders.Count - 1);
                        return;
                    }

                    // Reached when the turn is clear or the role stands on a barrier cell;
                    // PrepareTurn may still wait if the next order names a later begin cell.
                    PrepareTurn();
                }
            }

            // Move runs on every frame that gets here, whether or not a turn or stop was just
            // prepared.
            Move();
        }

        /// <summary>
        /// 移动
        /// </summary>
        private void Move()
        {
            // 在转弯过渡格内平滑转弯
            if (GamePlayComponent.Instance.rectMapComponent.WorldToCell(transform.position) == _transitionCellPos)
            {
                // While the role's cell is the transition cell, the position follows the arc and
                // nothing else happens on this frame.
                SmoothTurn();
                return;
            }

            // First frame after leaving the arc: PrepareTurn already switched the heading, so the
            // direction vector is realigned to it before deciding whether another turn follows at
            // once.
            if (_inSmoothTurn)
            {
                _inSmoothTurn = false;
                _direction = RectMapHelper.GetDirectionVector(_currentInputDir);

                if (_orders.Count > 1 && _orders[1].inputDirection != _currentInputDir)
                {
                    // A zero begin cell means the turn has no fixed start, so it starts from the
                    // transition cell right away; if that way is blocked the later orders are
                    // dropped and the turn ends.
                    if (_orders[1].turnBeginCellPos == Vector3Int.zero)
                    {
                        if (IsMoveStop(_orders[1].inputDirection))
                        {
                            _orders.RemoveRange(1, _orders.Count - 1);
                            _inTurn = false;
                            return;
                        }

                        // Treating the transition cell as the current cell makes PrepareTurn
                        // compute the next arc from the corner just completed.
                        _currentCellPos = _transitionCellPos;
                        PrepareTurn();
                        return;
                    }

                    // 连续转弯
                    if (currentCellPos == _orders[1].turnBeginCellPos && _orders[1].isContinueTurn)
                    {
                        if (IsMoveStop(_orders[1].inputDirection))
                        {
                            _orders.RemoveRange(1, _orders.Count - 1);
                            _inTurn = false;
                            return;
                        }

                        // Both the order's begin cell and the current cell become the transition
                        // cell, so the begin-cell check inside PrepareTurn passes.
                        _orders[1].turnBeginCellPos = _currentCellPos = _transitionCellPos;
                        PrepareTurn();
                        return;
                    }

                    // The next turn waits for its own begin cell; DealOrder will call PrepareTurn
                    // again on later frames.
                    _inTurn = false;
                }
                else
                {
                    _inTurn = false;
                }
            }

            // Straight-line branch: the head order is a real direction.
            if (_orders[0].inputDirection != InputDirection.None)
            {
                // 前方受阻，停在当前格
                if (IsStop(_currentInputDir, false) && RectMapHelper.GetDirectionVector(_currentInputDir) == _direction)
                {
                    // The vector check keeps this from firing while the direction still points
                    // along the old heading during a turn. The None order and PrepareStop(true)
                    // make the current cell the target, and the hide flag turns the arrival into a
                    // full reset.
                    _isHideTrail = true;
                    AddOrder(InputDirection.None, 1);
                    PrepareStop(true);
                }

                // The position still advances on this frame; the stopping branch below takes over
                // from the next frame.
                transform.position += _direction * Time.deltaTime * _roleInfo.speed;
                followPos = transform.position - _direction;
                return;
            }

            // Stopping branch: the head order is None and the role glides to _targetWorldPos.
            transform.position += _direction * Time.deltaTime * _roleInfo.speed;

            // 是否已越过目标点
            bool isPassed = false;
            switch (_currentInputDir)
            {
                // PrepareStop leaves the heading None, so the first stopping frame recovers it
                // from the direction vector; the pass test starts on the frame after.
                case InputDirection.None:
                    if (_direction == Vector3.up)
                    {
                        _currentInputDir = InputDirection.Up;
                    }
                    if (_direction == Vector3.down)
                    {
                        _currentInputDir = InputDirection.Down;
                    }
                    if (_direction == Vector3.left)
                    {
                        _currentInputDir = InputDirection.Left;
                    }
                    if (_direction == Vector3.right)
                    {
                        _currentInputDir = InputDirection.Right;
                    }
                    break;
                // Passed means the position has gone beyond the target along the heading, which
                // catches frames where one step jumps over the 0.1 window.
                case InputDirection.Up:
                    isPassed = transform.position.y > _targetWorldPos.y;
                    break;
                case InputDirection.Down:
                    isPassed = transform.position.y < _targetWorldPos.y;
                    break;
                case InputDirection.Left:
                    isPassed = transform.position.x < _targetWorldPos.x;
                    break;
                case InputDirection.Right:
                    isPassed = transform.position.x > _targetWorldPos.x;
                    break;
            }

            // Example: speed 5 and a 0.05 s frame move 0.25 units, more than the 0.1 window, so
            // the pass test can end the stop instead of the distance test.
            if (Vector3.Distance(_targetWorldPos, transform.position) < 0.1f || isPassed)
            {
                StopMove();
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void StopMove()
        {
            // Snaps the role to the target cell and clears the turn state. Without the hide flag
            // the order queue and heading are kept.
            _inTurn = false;
            _currentCellPos = _targetCellPos;
            followPos = transform.position = _targetWorldPos;

            // Restores the field's starting value, so Move does not arc again until PrepareTurn
            // sets a new transition cell.
            _transitionCellPos = new Vector3Int(999, 999, 999);
            if (this._isHideTrail)
            {
                _isHideTrail = false;
                _trailComponent.trailRenderer.Clear();

                _orders.Clear();
                _direction = Vector3.zero;
                _currentInputDir = InputDirection.None;

                if (!isEnemy)
                {
                    // Only a player's full reset dispatches CyclicalEdgeReward.
                    Core.Singleton<EventManager>.Instance.Dispatch(CustomEventType.CyclicalEdgeReward, null);
                }
            }
        }

        /// <summary>
        /// Public idle check: true when there is no order or the head order is a stop. It is
        /// separate from the private IsStop(direction, isTurn) block test.
        /// </summary>
        public bool IsStop()
        {
            if (_orders.Count == 0 || _orders[0].inputDirection == InputDirection.None)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 返回接近屏障的方向，用于当玩家想转弯的时候与移动时撞了屏障
        /// </summary>
        /// <returns></returns>
        public List<InputDirection> CloseBarrierDirection()
        {
            // Tests the four cells next to the current cell and lists each direction whose
            // neighbour is a barrier; the loop casts 0 to 3 to InputDirection and handles only the
            // four named directions.
            List<InputDirection> barrierDirections = new List<InputDirection>();

            for (int i = 0; i < 4; i++)
            {
                switch ((InputDirection)i)
                {
                    case InputDirection.Up:
                        if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(currentCellPos + Vector3Int.up))
                        {
                            barrierDirections.Add(InputDirection.Up);
                        }
                        break;
                    case InputDirection.Down:
                        if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(currentCellPos + Vector3Int.down))
                        {
                            barrierDirections.Add(InputDirection.Down);
                        }
                        break;
                    case InputDirection.Left:
                        if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(currentCellPos + Vector3Int.left))
                        {
                            barrierDirections.Add(InputDirection.Left);
                        }
                        break;
                    case InputDirection.Right:
                        if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(currentCellPos + Vector3Int.right))
                        {
                            barrierDirections.Add(InputDirection.Right);
                        }
                        break;
                }
            }

            return barrierDirections;
        }

        /// <summary>
        /// 判断指定方向上偏移处是否为屏障
        /// </summary>
        /// <param name="inputDirection"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public bool IsCloseBarrier(InputDirection inputDirection, int offset)
        {

            // Tests the single cell offset steps away along the direction, not the cells in
            // between; any other direction returns false. Example: Up with offset 2 tests
            // currentCellPos + (0, 2, 0).
            switch (inputDirection)
            {
                case InputDirection.Up:
                    if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(currentCellPos + Vector3Int.up * offset))
                    {
                        return true;
                    }
                    break;
                case InputDirection.Down:
                    if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(currentCellPos + Vector3Int.down * offset))
                    {
                        return true;
                    }
                    break;
                case InputDirection.Left:
                    if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(currentCellPos + Vector3Int.left * offset))
                    {
                        return true;
                    }
                    break;
                case InputDirection.Right:
                    if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(currentCellPos + Vector3Int.right * offset))
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// 返回接近边缘的方向
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public List<EdgeDirection> CloseEdgeDirection(int length = 2)
        {
            // Lists each direction whose map edge is at most length cells away, with that
            // distance; during a turn it returns an empty list.
            List<EdgeDirection> edgeDirections = new List<EdgeDirection>();

            if (!_inTurn)
            {
                for (int i = 0; i < 4; i++)
                {
                    int dis = GetEdgeDis(_currentCellPos, (InputDirection)i);
                    if (dis <= length)
                    {
                        edgeDirections.Add(new EdgeDirection { inputDirection = (InputDirection)i, length = dis });
                    }
                }
            }

            return edgeDirections;
        }

        /// <summary>
        /// Distances are measured against currentLength on each side of the origin. Example:
        /// currentLength 10 and cell y = 8 give 2 for Up and 18 for Down. A direction outside the
        /// four returns 0.
        /// </summary>
        private int GetEdgeDis(Vector3Int cellPos, InputDirection inputDirection)
        {
            int dis = 0;

            switch (inputDirection)
            {
                case InputDirection.Up:
                    dis = GamePlayComponent.Instance.rectMapComponent.currentLength - cellPos.y;
                    break;
                case InputDirection.Down:
                    dis = cellPos.y + GamePlayComponent.Instance.rectMapComponent.currentLength;
                    break;
                case InputDirection.Left:
                    dis = cellPos.x + GamePlayComponent.Instance.rectMapComponent.currentLength;
                    break;
                case InputDirection.Right:
                    dis = GamePlayComponent.Instance.rectMapComponent.currentLength - cellPos.x;
                    break;
            }

            return dis;
        }

        /// <summary>
        /// 检查特定距离内是否具有障碍物
        /// </summary>
        /// <param name="inputDirection"></param>
        /// <returns></returns>
        public bool IsHaveBarrier(InputDirection inputDirection, int length)
        {
            // Tests the neighbours GetNeighbor returns for offsets 0 to length - 1 and stops at
            // the first barrier; a length of 0 returns false.
            for (int i = 0; i < length; i++)
            {
                if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(RectMapHelper.GetNeighbor(_currentCellPos, inputDirection, i)))
                {
                    return true;
                }
            }

            return false;
        }



        #endregion

        /// <summary>
        /// 新添加Orders
        /// </summary>
        /// <param name="inputDirection"></param>
        /// <param name="clockwise">顺时针1/逆时针-1</param>
        public void AddOrder(InputDirection inputDirection, int clockwise)
        {
            //这里处理连续按键的问题
            //当orders的长度大于0的时候需要处理如下情况
            //如果上个方向还是为无方向则不做任何动作
            //如果此次方向为无方向，则直接添加orders
            //如果此次方向跟上次方向有差的时候需要检测途中是否经过一些无方向，如果没有，就不重新跑下面逻辑，
            //如果有则将其在顺时针方向和逆时针方向添加orders

            //当orders的长度不大于0的时候需要处理如下情况
            //如果此次方向为无方向，则不做任何动作

            if (_orders.Count > 0)
            {
                //到达终点
                if (_orders.Last().inputDirection == InputDirection.None)
                {
                    // Once a stop is queued, input is ignored until the queue is cleared.
                    return;
                }
                //结束指令
                else if (inputDirection == InputDirection.None)
                {
                    // A stop is appended after whatever turns are already queued.
                    _orders.Add(new BehaviorOrder { inputDirection = inputDirection });
                    return;
                }
                else
                {
                    InputDirection lastInputDir = _orders.Last().inputDirection;

                    // Quarter turns from the last queued direction, treating the four directions
                    // as consecutive values around a circle; the same direction gives 0 and adds
                    // nothing.
                    short quarterTurns = (short)Mathf.Abs((int)inputDirection - (int)lastInputDir);
                    int turn;

                    if (quarterTurns == 2)
                    {
                        // A half turn can go either way, so the caller's clockwise sign picks the
                        // side. Example: from 0 to 2 with clockwise 1 queues 1 then 2; with -1 it
                        // queues 3 then 2.
                        turn = clockwise;
                    }
                    else
                    {
                        turn = (int)inputDirection > (int)lastInputDir ? 1 : -1;
                        // A difference of 3 is really one step the other way round the circle.
                        // Example: last = 0, new = 3 gives quarterTurns 1 and turn = -1, and nextDir = -1
                        // wraps to 3.
                        if (quarterTurns > 2)
                        {
                            quarterTurns = (short)(4 - quarterTurns);
                            turn *= -1;
                        }
                    }

                    // One order per quarter turn, so DealOrder and PrepareTurn only ever handle a
                    // 90-degree change at a time.
                    for (int i = 1; i <= quarterTurns; i++)
                    {
                        // Wrapped back into 0 to 3 by the two checks below.
                        int nextDir = (int)lastInputDir + i * turn;

                        if (nextDir >= 4)
                        {
                            nextDir -= 4;
                        }

                        if (nextDir < 0)
                        {
                            nextDir += 4;
                        }

                        _orders.Add(new BehaviorOrder { inputDirection = (InputDirection)nextDir });
                    }
                };
            }
            else
            {
                // With an empty queue a stop is dropped, and any direction becomes the first
                // order.
                if (inputDirection != InputDirection.None)
                {
                    _orders.Add(new BehaviorOrder { inputDirection = inputDirection });
                }
            }
        }

        /// <summary>
        /// Used for computer paths. Unlike the other overload, a stop is appended even to an empty
        /// queue or after an earlier stop. The given order object itself is only queued when the
        /// queue is empty; otherwise a new order is created for each quarter turn, each copying the
        /// begin cell and continue flag.
        /// </summary>
        public void AddOrder(BehaviorOrder behaviorOrder)
        {
            if (behaviorOrder.inputDirection == InputDirection.None)
            {
                _orders.Add(behaviorOrder);
                return;
            }
            else
            {
                if (_orders.Count > 0)
                {
                    InputDirection lastInputDir = _orders.Last().inputDirection;

                    short quarterTurns = (short)Mathf.Abs((int)behaviorOrder.inputDirection - (int)lastInputDir);

                    // The same direction gives 0 and adds nothing; a difference of 3 is turned
                    // into one step the other way.
                    if (quarterTurns != 2)
                    {
                        int turn = (int)behaviorOrder.inputDirection > (int)lastInputDir ? 1 : -1;
                        if (quarterTurns > 2)
                        {
                            quarterTurns = (short)(4 - quarterTurns);
                            turn *= -1;
                        }
                        for (int i = 1; i <= quarterTurns; i++)
                        {
                            int nextDir = (int)lastInputDir + i * turn;

                            if (nextDir >= 4)
                            {
                                nextDir -= 4;
                            }

                            if (nextDir < 0)
                            {
                                nextDir += 4;
                            }

                            _orders.Add(new BehaviorOrder { inputDirection = (InputDirection)nextDir, turnBeginCellPos = behaviorOrder.turnBeginCellPos, isContinueTurn = behaviorOrder.isContinueTurn });
                        }
                    }
                    // A half turn queues nothing and is logged as an error.
                    if (quarterTurns == 2)
                    {
                        LogHelper.Error("暂时不允许出现一次转2个方向的情况");
                        return;
                    }
                }
                else
                {
                    _orders.Add(behaviorOrder);
                }
            }
        }

        /// <summary>
        /// Replaces everything after the current order with the turns found along path, a list of
        /// grid cells. Only corners produce orders; straight runs are left to the current heading.
        /// </summary>
        public void AddAIOrder(List<Vector3Int> path)
        {
            // Index 0 stays so the move in progress is not cut off.
            while (_orders.Count > 1)
            {
                _orders.RemoveAt(1);
            }

            for (int i = 1; i < path.Count - 1; i++)
            {
                // Axis codes: 1 when two cells share y, a horizontal step, and 2 when they share
                // x, a vertical step; inAxis describes the step into path[i] and outAxis the step
                // out of it.
                int inAxis = 0;
                int outAxis = 0;

                if (path[i - 1].x == path[i].x)
                {
                    inAxis = 2;
                }

                if (path[i - 1].y == path[i].y)
                {
                    inAxis = 1;
                }

                if (path[i + 1].x == path[i].x)
                {
                    outAxis = 2;
                }

                if (path[i + 1].y == path[i].y)
                {
                    outAxis = 1;
                }

                // A change of axis marks a corner at path[i]; the new direction comes from the
                // step out of it.
                if (outAxis != inAxis)
                {
                    BehaviorOrder behaviorOrder = new BehaviorOrder();
                    if (outAxis == 1)
                    {
                        if (path[i + 1].x > path[i].x)
                        {
                            behaviorOrder.inputDirection = InputDirection.Right;
                        }
                        else
                        {
                            behaviorOrder.inputDirection = InputDirection.Left;
                        }
                    }
                    else if (outAxis == 2)
                    {
                        if (path[i + 1].y > path[i].y)
                        {
                            behaviorOrder.inputDirection = InputDirection.Up;
                        }
                        else
                        {
                            behaviorOrder.inputDirection = InputDirection.Down;
                        }
                    }

                    // Where the turn may begin: if the step before was on the same axis, it starts
                    // one cell before the corner; if the previous cell was itself a corner, it
                    // starts at the corner and is marked as a continued turn. Example: (0,0),
                    // (1,0), (2,0), (2,1) gives, at i = 2, an Up order that begins at (1,0).
                    int prevAxis = 0;

                    if (i >= 2)
                    {
                        if (path[i - 2].x == path[i - 1].x)
                        {
                            prevAxis = 2;
                        }

                        if (path[i - 2].y == path[i - 1].y)
                        {
                            prevAxis = 1;
                        }

                        if (prevAxis == inAxis)
                        {
                            behaviorOrder.turnBeginCellPos = path[i - 1];
                        }
                        else
                        {
                            behaviorOrder.turnBeginCellPos = path[i];
                            behaviorOrder.isContinueTurn = true;
                        }
                    }
                    else
                    {
                        // At the first interior cell there is no earlier step, so the turn begins
                        // at path[0].
                        behaviorOrder.turnBeginCellPos = path[i - 1];
                    }

                    AddOrder(behaviorOrder);
                }
            }
            LogHelper.Log("完成");
        }

        #region 入队指令，计算行走坐标

        /// <summary>
        /// 准备转弯的状态
        /// </summary>
        private void PrepareTurn()
        {
            // A turn starts only when the role is at the next order's begin cell, or at once when
            // that cell is Vector3Int.zero, which is read as no begin cell; otherwise nothing
            // changes and DealOrder tries again next frame.
            bool canTurn = false;
            if (_orders[1].turnBeginCellPos != Vector3Int.zero)
            {
                if (_orders[1].turnBeginCellPos == currentCellPos)
                {
                    canTurn = true;
                }
            }
            else
            {
                canTurn = true;
            }

            if (canTurn)
            {
                _inTurn = true;

                // The direction stays on the old heading so the role keeps moving straight into
                // the transition cell before the arc begins.
                _direction = RectMapHelper.GetDirectionVector(orders[0].inputDirection);

                // The transition cell is one step ahead; the target is the cell GetNeighbor
                // returns for the new direction after the current one, the same cell IsStop tests
                // for turns.
                _transitionCellPos = RectMapHelper.GetNeighbor(_currentCellPos, _orders[0].inputDirection, 1);
                _targetCellPos = RectMapHelper.GetNeighbor(_currentCellPos, _orders[1].inputDirection, _orders[0].inputDirection);
                _targetWorldPos = GamePlayComponent.Instance.rectMapComponent.CellToWorld(_targetCellPos) + GamePlayComponent.Instance.rectMapComponent.offset;
                // The arc pivot lies midway between the current and target cell positions.
                _centerWorldPos = (GamePlayComponent.Instance.rectMapComponent.CellToWorld(_currentCellPos) + GamePlayComponent.Instance.rectMapComponent.offset + _targetWorldPos) / 2;

                // The arc sign follows the order of the direction values and flips across the
                // wrap. Example: from 3 to 0 the difference is 3, so the sign starts at -1 and
                // flips to +1, as if stepping from 3 to 4.
                short dirDiff = (short)Mathf.Abs((int)_orders[1].inputDirection - (int)_orders[0].inputDirection);
                _turn = (int)_orders[1].inputDirection > (int)_orders[0].inputDirection ? 1 : -1;

                if (dirDiff > 2)
                {
                    _turn *= -1;
                }

                // Removing the head makes the turn's order current; _currentInputDir now holds the
                // new heading while the direction vector points the old way until the arc ends.
                _orders.RemoveAt(0);
                _currentInputDir = _orders[0].inputDirection;
            }
        }

        /// <summary>
        /// 处理停止的状态
        /// </summary>
        private void PrepareStop(bool stopOnCurrentCellPos = false)
        {
            // Needs at least two orders. The direction comes from the head before it is removed,
            // so the role keeps going the same way toward the target; the next order, a stop here,
            // then becomes the heading.
            _direction = RectMapHelper.GetDirectionVector(_orders[0].inputDirection);
            if (stopOnCurrentCellPos)
            {
                // Stopping on the current cell is used when the cell ahead is blocked; otherwise
                // the stop ends one cell ahead.
                _targetCellPos = _currentCellPos;
            }
            else
            {
                _targetCellPos = RectMapHelper.GetNeighbor(_currentCellPos, _orders[0].inputDirection, 1);
            }

            _targetWorldPos = GamePlayComponent.Instance.rectMapComponent.CellToWorld(_targetCellPos) + GamePlayComponent.Instance.rectMapComponent.offset;
            _orders.RemoveAt(0);
            _currentInputDir = _orders[0].inputDirection;
        }

        /// <summary>
        /// 平滑转弯
        /// </summary>
        private void SmoothTurn()
        {
            _inSmoothTurn = true;
            //计算角度
            _lastAngle = PositionHelper.SignedAngleBetween(Vector3.right, transform.position - _centerWorldPos, Vector3.forward);
            // Step in degrees: speed times frame time, read as radians, converted to degrees and
            // scaled by 1.5. Example: speed 5 and 0.02 s give 0.1 rad, about 5.73 degrees, times
            // 1.5 is about 8.6 degrees.
            _angle = Time.deltaTime * _roleInfo.speed / Mathf.Deg2Rad * 1.5f;

            // The new point lies _radius from the pivot at the stepped angle, with _turn choosing
            // the sense of rotation.
            _x = _centerWorldPos.x + _radius * Mathf.Cos((_lastAngle + _angle * _turn) * Mathf.Deg2Rad);
            _y = _centerWorldPos.y + _radius * Mathf.Sin((_lastAngle + _angle * _turn) * Mathf.Deg2Rad);

            // z is forced to 0, so the arc stays in the map plane.
            transform.position = new Vector3(_x, _y, 0);
        }

        /// <summary>
        /// Tests the next cell straight ahead in the given direction.
        /// </summary>
        private bool IsMoveStop(InputDirection inputDirection)
        {
            return IsStop(inputDirection);
        }

        /// <summary>
        /// Tests the cell a turn would end in, reached from the current heading.
        /// </summary>
        private bool IsTurnStop(InputDirection inputDirection)
        {
            return IsStop(inputDirection, true);
        }

        /// <summary>
        /// Only the axis of travel is range-checked against the static RectMapComponent.length.
        /// Example: with length 10, a step Up into y = 11 is blocked even with no barrier there.
        /// </summary>
        private bool IsStop(InputDirection inputDirection, bool isTurn = false)
        {
            bool isBlocked = false;

            Vector3Int nextCellPos;
            if (isTurn)
            {
                nextCellPos = RectMapHelper.GetNeighbor(_currentCellPos, inputDirection, _currentInputDir);
            }
            else
            {
                nextCellPos = RectMapHelper.GetNeighbor(_currentCellPos, inputDirection);
            }

            switch (inputDirection)
            {
                case InputDirection.Up:
                case InputDirection.Down:
                    // Any coordinate beyond the map's half-width counts as blocked, on top of barrier cells.
                    if (Mathf.Abs(nextCellPos.y) > RectMapComponent.length)
                    {
                        isBlocked = true;
                    }
                    break;
                case InputDirection.Right:
                case InputDirection.Left:
                    if (Mathf.Abs(nextCellPos.x) > RectMapComponent.length)
                    {
                        isBlocked = true;
                    }
                    break;
                default:
                    break;
            }

            if (GamePlayComponent.Instance.rectMapComponent.IsBarrier(nextCellPos))
            {
                isBlocked = true;
            }
            return isBlocked;
        }

        #endregion


        #region 碰撞处理

        /// <summary>
        /// Records the shooter, applies the bullet's attack to the trail time and kills the role
        /// when that time reaches zero, crediting the bullet's owner.
        /// </summary>
        public void BeShooting(BulletComponent bulletComponent)
        {
            if (_beHitRoleComponents == null)
            {
                _beHitRoleComponents = new List<RoleComponent>();
            }

            // Drops attackers that are null, dead or disposed; i-- keeps the index on the element
            // that slid into the removed slot.
            for (int i = 0; i < _beHitRoleComponents.Count; i++)
            {
                if (_beHitRoleComponents[i] == null || !_beHitRoleComponents[i].roleInfo.isAlive || _beHitRoleComponents[i].IsDisposed)
                {
                    _beHitRoleComponents.RemoveAt(i);
                    i--;
                }
            }

            if (!_beHitRoleComponents.Contains(bulletComponent.belongsTo))
            {
                _beHitRoleComponents.Add(bulletComponent.belongsTo);
            }

            ReduceHP(bulletComponent.attack);

            // 死亡
            if (_trailComponent.trailRenderer.time <= 0)
            {
                // Die does nothing once the role is dead, so several hits in a row credit only the
                // first shooter that brought the time to zero.
                Die(bulletComponent.belongsTo);
            }
        }

        /// <summary>
        /// The trail's time is the role's health; every change is followed by a speed update.
        /// </summary>
        public void ReduceHP(float value)
        {
            _trailComponent.ReduceTime(value);

            // 攻速调整
            SpeedAttenuation();
        }

        public void AddHP(float value)
        {
            _trailComponent.AddTime(value);

            // 攻速调整
            SpeedAttenuation();
        }

        /// <summary>
        /// Speed falls as trail time rises above defaultTrailTime and rises above the default as it
        /// falls below. Example: default speed 5, default time 10, attenuation 2: time 5 gives 5 -
        /// (-5 / 10) * 2 = 6; with max time 20, time 15 gives 5 - 5 / 10 / 10 * 2 = 4.9, since the
        /// upper range is also divided by max minus default.
        /// </summary>
        private void SpeedAttenuation()
        {
            // 攻速调整
            if (_trailComponent.trailRenderer.time > ConfigComponent.Instance.constantConfig.defaultTrailTime)
            {
                _roleInfo.speed = ConfigComponent.Instance.constantConfig.defaultMoveSpeed - (_trailComponent.trailRenderer.time - ConfigComponent.Instance.constantConfig.defaultTrailTime) / ConfigComponent.Instance.constantConfig.defaultTrailTime /
                    (ConfigComponent.Instance.constantConfig.maxTrailTime - ConfigComponent.Instance.constantConfig.defaultTrailTime) * ConfigComponent.Instance.constantConfig.moveSpeedAttenuation;
            }
            else
            {
                _roleInfo.speed = ConfigComponent.Instance.constantConfig.defaultMoveSpeed - (_trailComponent.trailRenderer.time - ConfigComponent.Instance.constantConfig.defaultTrailTime) / ConfigComponent.Instance.constantConfig.defaultTrailTime * ConfigComponent.Instance.constantConfig.moveSpeedAttenuation;
            }
        }

        # region 死亡



        /// <summary>
        /// 复活
        /// </summary>
        /// <param name="gamePlayModel"></param>
        public void Resurrection(GamePlayModel gamePlayModel)
        {
            // EatChicken revival keeps position, orders, bag and level; only the alive flag, the
            // trail and the curse view are reset.
            if (gamePlayModel == GamePlayModel.EatChicken)
            {
                _roleInfo.isAlive = true;
                _trailComponent.Resurrection();
                _curseComponent?.Reset();
            }
            else
            {
                // Other modes get a full respawn reset; the hide flag makes StopMove clear the
                // orders, heading and trail points.
                _roleInfo.isAlive = true;
                _tempBagComponent.Clear();
                _isHideTrail = true;
                StopMove();

                // Computer roles reset the shared role variable of their behaviour tree, which
                // InitWith only creates for them.
                if (isEnemy)
                {
                    (_behaviorTree.GetVariable("roleComponent") as BehaviorDesigner.Runtime.SharedRoleComponent).Reset();
                }
                else
                {
                    // Players are told their buffs have expired, matching the cleared bag.
                    Core.Singleton<EventManager>.Instance.Dispatch(CustomEventType.BuffOverdue, null);
                }

                // Level data starts again from the first experience threshold.
                _roleInfo.ClearOnRebirth(ConfigComponent.Instance.constantConfig.levelExpLookup[0]);

                _trailComponent.Resurrection();
                _curseComponent?.Reset();

                // Speed is recomputed from the trail time restored by the trail's Resurrection.
                SpeedAttenuation();
            }
        }

        /// <summary>
        /// 死亡
        /// </summary>
        public async void Die(RoleComponent source)
        {
            // Only the first call while alive does anything; later calls return at once.
            if (_roleInfo.isAlive)
            {
                _roleInfo.isAlive = false;

                _isHideTrail = true;
                // Emission stops so the dead role draws no trail; Death turns it back on after a
                // respawn.
                _trailComponent.trailRenderer.emitting = false;

                Game.Instance.root.GetComponent<ParticleComponent>().Play("Death", "Death", Define.effect, transform.position);
                if (!_isEnemy)
                {
                    // In EatChicken mode a player killed by another role, without ADMark and once
                    // currentGameTime is past 30, is offered a revive: the killer is credited, an
                    // energy prop spawns at the death cell as the killer's next target, and the
                    // window's answer picks Resurrection or final death.
                    if (GamePlayComponent.Instance.gamePlayModel == GamePlayModel.EatChicken)
                    {
                        //判断是否为最后1掌
                        if (!_roleInfo.ADMark && source != null && GamePlayComponent.Instance.rectMapComponent.currentGameTime > 30)
                        {
                            source.AddKillCount(this);
                            // The prop is awaited before the window opens, so the window appears
                            // only after the prop exists.
                            source.nextPropTarget = await GamePlayComponent.Instance.GenerateAddEnergyProp(_currentCellPos);

                            (await UIManager.Instance.LoadingAndOpen<BeKilledComponent>(false, WindowAnimationType.Scale)).InitWithData(_roleInfo, source.roleInfo, (revive) =>
                            {
                                if (revive)
                                {
                                    Resurrection(GamePlayComponent.Instance.gamePlayModel);
                                }
                                else
                                {
                                    // Declining disposes the role, releases the camera and then
                                    // opens the settlement.
                                    Death();

                                    CameraComponent.Instance.LookAt(null);

                                    OpenSettlement();
                                }
                            });
                        }
                        else
                        {
                            // No revive offer: final death right away.
                            Death();

                            CameraComponent.Instance.LookAt(null);

                            OpenSettlement();
                        }
                    }
                    else
                    {
                        // Other modes: Death respawns the player after a delay.
                        Death();
                    }
                }
                else
                {
                    // A null source, as from BeScourge, credits nobody.
                    if (source != null)
                    {
                        source.AddKillCount(this);
                        source.nextPropTarget = await GamePlayComponent.Instance.GenerateAddEnergyProp(_currentCellPos);
                    }

                    Death();
                }
            }
        }

        /// <summary>
        /// EatChicken deaths are final and dispose the role; other modes wait 1000 ms, revive the
        /// role and place it at a born point.
        /// </summary>
        private async void Death()
        {
            if (GamePlayComponent.Instance.gamePlayModel == GamePlayModel.EatChicken)
            {
                Dispose();
            }
            else
            {
                await TimerComponent.Instance.WaitAsync(1000);

                // 复活
                Resurrection(GamePlayComponent.Instance.gamePlayModel);

                // The curse view, if there is one, and the role are moved together so the view
                // stays on its owner.
                transform.localPosition = GamePlayComponent.Instance.rectMapComponent.CellToWorld(GamePlayComponent.Instance.GetBornPoint()) + GamePlayComponent.Instance.rectMapComponent.offset;
                if (_curseComponent != null)
                {
                    _curseComponent.transform.localPosition = transform.localPosition;
                }
                // Trail points are cleared after the move, so no line is drawn from the death spot
                // to the born point, and emission resumes.
                _trailComponent.trailRenderer.Clear();
                _trailComponent.trailRenderer.emitting = true;

                if (!_isEnemy)
                {
                    UIManager.Instance.ShowTips(LanguageHelper.GetLanguage(1202));
                }
            }
        }

        /// <summary>
        /// GameOver is dispatched with false two frames after the call, after the role has been
        /// disposed and the camera released.
        /// </summary>
        private async void OpenSettlement()
        {
            await TimerComponent.Instance.WaitFrameAsync();
            await TimerComponent.Instance.WaitFrameAsync();
            Core.Singleton<EventManager>.Instance.Dispatch(CustomEventType.GameOver, new object[] { false });
        }
        #endregion

        #endregion

        /// <summary>
        /// 生成诅咒视图
        /// </summary>
        public async void GenerateCurse()
        {
            // The view is placed at the role's position with z set to 0, and a live view is kept
            // rather than replaced. The field is only set once the async fetch completes.
            Vector3 pos = new Vector3(transform.position.x, transform.position.y, 0);
            if (_curseComponent == null || _curseComponent.IsDisposed)
            {
                _curseComponent = await ComponentHelper.Fetch<CurseComponent, RoleComponent, Vector3>(this, pos, Game.Instance.root);
            }
        }

        /// <summary>
        /// 获取警示半径
        /// </summary>
        /// <returns></returns>
        public float GetWarnRadius()
        {
            // Computed lazily on the first request while zero; AddBuff refreshes it. If the
            // formula gives zero it is recomputed on every call.
            if (_warnRadius == 0)
            {
                SetWarnRadius();
            }
            return _warnRadius;
        }

        public void SetWarnRadius()
        {
            // Base radius raised by the Detection buff: base + base * stacks * value / 100.
            // Example: base 4, 2 stacks and value 25 give 4 + 4 * 2 * 25 / 100 = 6.
            _warnRadius = ConfigComponent.Instance.constantConfig.warnRadius + ConfigComponent.Instance.constantConfig.warnRadius * _tempBagComponent.GetItem((int)BuffShopType.Detection).count * ConfigComponent.Instance.Get<BuffConfig>((int)BuffShopType.Detection).value / 100;
        }

        /// <summary>
        /// 获取退避半径
        /// </summary>
        /// <returns></returns>
        public float GetRetreatRadius()
        {
            if (_retreatRadius == 0)
            {
                SetRetreatRadius();
            }
            return _retreatRadius;
        }

        public void SetRetreatRadius()
        {
            // Same formula as the warn radius with the retreat base, also scaled by the Detection
            // stacks.
            _retreatRadius = ConfigComponent.Instance.constantConfig.retreatRadius + ConfigComponent.Instance.constantConfig.retreatRadius * _tempBagComponent.GetItem((int)BuffShopType.Detection).count * ConfigComponent.Instance.Get<BuffConfig>((int)BuffShopType.Detection).value / 100;
        }

        /// <summary>
        /// 获取摄像机FOV
        /// </summary>
        /// <returns></returns>
        public float GetCameraFOV()
        {
            // Computed while zero; within this class only this getter calls SetCameraFOV, so the
            // returned value does not follow later trail changes here.
            if (_cameraFOV == 0)
            {
                SetCameraFOV();
            }
            return _cameraFOV;
        }

        public void SetCameraFOV()
        {
            // The FOV grows linearly with trail time. Example: FOV 60, FOVAdd 0.5 and time 10 give
            // 65.
            _cameraFOV = ConfigComponent.Instance.constantConfig.FOV + ConfigComponent.Instance.constantConfig.FOVAdd * _trailComponent.trailRenderer.time;
        }

        /// <summary>
        /// 中立区的伤害
        /// </summary>
        public async void BeScourge()
        {
            // 判断角色是否在中立区
            if (!_beScourgeCD)
            {
                // The flag lets at most one check start per second; calls during the wait return
                // at once.
                _beScourgeCD = true;

                await TimerComponent.Instance.WaitAsync(1000);

                _beScourgeCD = false;

                // The tile is tested after the wait, at the role's position at that moment, and
                // each hit costs 0.1 of trail time.
                if (GamePlayComponent.Instance.rectMapComponent.IsShrinkageTile(transform.position))
                {
                    Game.Instance.root.GetComponent<ParticleComponent>().Play("Blood", "Blood", Define.effect, transform.position);
                    ReduceHP(0.1f);
                    // 死亡
                    if (_trailComponent.trailRenderer.time <= 0)
                    {
                        // No killer is credited for a neutral-zone death.
                        Die(null);
                    }
                }
            }
        }

        #region 击杀处理

        public void AddRank()
        {
            // The rank is the number of roles in allRoleComponents at the time of the call.
            _roleInfo.rank = GamePlayComponent.Instance.allRoleComponents.Count;
        }

        /// <summary>
        /// Called on the killer from the victim's Die; private access works because both are
        /// RoleComponent instances.
        /// </summary>
        private void AddKillCount(RoleComponent beKilledRoleComponent)
        {
            _roleInfo.killCount++;

            // A kill restores killAddTime of trail time and recomputes speed through AddHP.
            AddHP(ConfigComponent.Instance.constantConfig.killAddTime);

            Core.Singleton<EventManager>.Instance.Dispatch(CustomEventType.Kill, new object[] { _roleInfo, beKilledRoleComponent.roleInfo });

        }

        #endregion

        #region 吃掉道具

        /// <summary>
        /// 吃道具
        /// </summary>
        /// <param name="propComponent"></param>
        public void Eat(PropComponent propComponent)
        {
            // A dead role eats nothing, so the core left where it died stays for its killer.
            if (!_roleInfo.isAlive)
            {
                return;
            }

            // Type 1 adds trail time without a speed update, type 2 goes through AddHP and updates
            // speed, and types 4 to 9 give experience truncated to an int; any other type gives
            // nothing. The prop is consumed in every case.
            switch (propComponent.itemConfig.type)
            {
                case 1:
                    _trailComponent.AddTime(propComponent.itemConfig.addValue);
                    break;
                case 2:
                    AddHP(propComponent.itemConfig.addValue);
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    AddExp((int)(propComponent.itemConfig.addValue));
                    break;
                default:
                    break;
            }

            propComponent.BeEat();
        }

        /// <summary>
        /// 加经验
        /// </summary>
        /// <param name="exp"></param>
        private void AddExp(int exp)
        {
            // BigFight doubles every experience gain.
            if (GamePlayComponent.Instance.gamePlayModel == GamePlayModel.BigFight)
            {
                exp = exp * 2;
            }

            _roleInfo.AddExp(exp);
            //升级
            if (_roleInfo.exp >= _roleInfo.levelUpExp)
            {

                // At most one level per call. The next threshold is looked up by the current
                // level, and past the end of the table the last entry is reused. Example: with
                // five entries, level 5 uses index 4.
                if (_roleInfo.level >= ConfigComponent.Instance.constantConfig.levelExpLookup.Length)
                {
                    _roleInfo.LevelUp(ConfigComponent.Instance.constantConfig.levelExpLookup[ConfigComponent.Instance.constantConfig.levelExpLookup.Length - 1]);
                }
                else
                {
                    _roleInfo.LevelUp(ConfigComponent.Instance.constantConfig.levelExpLookup[_roleInfo.level]);
                }

                //升级后抽奖一次
                AddBuff();
            }
        }

        /// <summary>
        /// 添加Buff
        /// </summary>
        public void AddBuff()
        {
            // 随机一个buff
            int buffId = DropHelper.Drop(DropShopType.Buff);
            // A buff is added only while its stack count is below the config's maxCount; otherwise
            // the draw is lost and a player sees a tip.
            if (_tempBagComponent.GetItem(buffId).count < ConfigComponent.Instance.Get<BuffConfig>(buffId).maxCount)
            {
                _tempBagComponent.AddItem(buffId, 1);
                // The event carries the buff id and whether the role is a computer role.
                Core.Singleton<EventManager>.Instance.Dispatch(CustomEventType.GetBuff, new object[] { buffId, isEnemy });
                Core.Singleton<EventManager>.Instance.Dispatch(CustomEventType.DroneLvUp);

                // Attack bonus is baseAttack * Attack stacks * value / 100. Example: base 10, 3
                // stacks and value 20 give 6. Both radii are recomputed as well, since the
                // Detection stacks may have changed.
                _roleInfo.attackAdd = ConfigComponent.Instance.constantConfig.baseAttack * _tempBagComponent.GetItem((int)BuffShopType.Attack).count * ConfigComponent.Instance.Get<BuffConfig>((int)BuffShopType.Attack).value / 100;
                SetWarnRadius();
                SetRetreatRadius();
            }
            else
            {
                LogHelper.Log("已经到达上限，本次Buff获取失败");
                if (!isEnemy)
                {
                    UIManager.Instance.ShowTips(LanguageHelper.GetLanguage(1027));
                }
            }
        }

        #endregion

        #endregion
    }
}
