/*
 * Behavior Designer conditional tasks that each test one fact about a role and return Success or
 * Failure on every tick. Each task reads its RoleComponent from a shared variable in OnStart and
 * caches it, so OnUpdate relies on OnStart having run first and on the shared value holding a
 * RoleComponent. The checks cover being hit, targets near or present, barriers, map edges and
 * death. None of them change the role; they only read its fields and query methods.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Mono.BehaviorTree.Tasks.Conditionals
{
    /// <summary>
    /// 是否被攻击
    /// </summary>
    [TaskCategory("我的")]
    [TaskDescription("是否被攻击")]
    public class BeShooting : Conditional
    {
        /// <summary>
        /// Shared variable naming the role this task inspects; it is read once each time the task
        /// starts, not on every update.
        /// </summary>
        public SharedRoleComponent sharedRoleComponent;
        
        [BehaviorDesigner.Runtime.Tasks.Tooltip("优先级")]
        public SharedFloat priority;

        private RoleComponent _roleComponent;
        
        public override void OnStart()
        {
            base.OnStart();
            // The as cast gives null when the shared value is not a RoleComponent, and OnUpdate
            // would then fail on its first field access.
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override float GetPriority()
        {
            return priority.Value;
        }

        public override TaskStatus OnUpdate()
        {
            // Succeeds while any attacker is recorded in beHitRoleComponents.
            if (_roleComponent.beHitRoleComponents.Count>0)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
    
    /// <summary>
    /// 在范围内是否有目标
    /// </summary>
    [TaskCategory("我的")]
    [TaskDescription("在警戒范围内是否有目标")]
    public class HadTarget : Conditional
    {
        public SharedRoleComponent sharedRoleComponent;

        private RoleComponent _roleComponent;
        
        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // Because && binds tighter than ||, this passes when either a live role target or a
            // live prop target is nearer than the retreat radius. Distances use localPosition on
            // both sides. Example: with a retreat radius of 5 and a role target 3 away, it
            // succeeds whatever the prop target is.
            if (_roleComponent.currentRoleTarget != null&&!_roleComponent.currentRoleTarget.IsDisposed&&
                Vector3.Distance(_roleComponent.currentRoleTarget.transform.localPosition,_roleComponent.transform.localPosition)<_roleComponent.GetRetreatRadius()||
                _roleComponent.currentPropTarget != null&&!_roleComponent.currentPropTarget.IsDisposed&&
                Vector3.Distance(_roleComponent.currentPropTarget.transform.localPosition,_roleComponent.transform.localPosition)<_roleComponent.GetRetreatRadius())
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
    
    /// <summary>
    /// 警戒范围内是否有敌人
    /// </summary>
    [TaskCategory("我的")]
    [TaskDescription("在警戒范围内是否有目标敌人")]
    public class HadTargetEnemy : Conditional
    {
        public SharedRoleComponent sharedRoleComponent;

        private RoleComponent _roleComponent;
        
        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // Unlike HadTarget, there is no distance test here, so any live role target counts
            // even if it is far away.
            if (_roleComponent.currentRoleTarget != null&&!_roleComponent.currentRoleTarget.IsDisposed)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
    
    /// <summary>
    /// 在范围内是否有目标
    /// </summary>
    [TaskCategory("我的")]
    [TaskDescription("在警戒范围内是否有目标敌人")]
    public class HadTargetProp : Conditional
    {
        public SharedRoleComponent sharedRoleComponent;

        private RoleComponent _roleComponent;
        
        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // A prop target that has been disposed no longer counts.
            if (_roleComponent.currentPropTarget != null && !_roleComponent.currentPropTarget.IsDisposed)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
    
    /// <summary>
    /// 是否接近了障碍
    /// </summary>
    [TaskCategory("我的")]
    [TaskDescription("是否靠近了障碍")]
    public class IsCloseBarrier : Conditional
    {
        
        public SharedRoleComponent sharedRoleComponent;

        private RoleComponent _roleComponent;

        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // While a joystick direction is held, only that direction is tested, with 2 as the
            // second argument. The general check below is skipped, so a barrier on another side
            // gives Failure.
            if (_roleComponent.currentInputDir!=InputDirection.None)
            {
                if (_roleComponent.IsCloseBarrier(_roleComponent.currentInputDir, 2))
                {
                    return TaskStatus.Success;
                }
                return TaskStatus.Failure;
            }
            
            //如果该角色没有盲目的朝着输入方向行动 只要接近了障碍即可
            if (_roleComponent.CloseBarrierDirection().Count>0)
            {
                return TaskStatus.Success;
            }
            
            return TaskStatus.Failure;
        }
    }

    /// <summary>
    /// 靠近边界
    /// </summary>
    [TaskCategory("我的")]
    [TaskDescription("是否靠近了边界")]
    public class IsCloseEdge : Conditional
    {
        public SharedRoleComponent sharedRoleComponent;
        
        private RoleComponent _roleComponent;

        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // Succeeds when at least one edge direction is reported for the argument 2.
            if (_roleComponent.CloseEdgeDirection(2).Count>0)
            {
                return TaskStatus.Success;
            }
            
            return TaskStatus.Failure;
        }
    }

    /// <summary>
    /// 角色是否阵亡
    /// </summary>
    [TaskCategory("我的")]
    [TaskDescription("是否阵亡")]
    public class IsDead : Conditional
    {
        public SharedRoleComponent sharedRoleComponent;
        
        private RoleComponent _roleComponent;

        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // The result is inverted: Success means the role is no longer alive.
            if (!_roleComponent.roleInfo.isAlive)
            {
                return TaskStatus.Success;
            }
            
            return TaskStatus.Failure;
        }
    }

}
