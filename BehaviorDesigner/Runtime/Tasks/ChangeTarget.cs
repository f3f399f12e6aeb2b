/*
 * Behavior-tree action that retargets the role onto another role from its beHitRoleComponents list
 * that stands inside its warning radius. On a match it also clears any prop target and the
 * prop-seeking flag, then returns Success. A stopped role or no match returns Failure.
 */
using UnityEngine;
using Core;
using Mono;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("我的")]
    [TaskDescription("改变敌人")]
    public class ChangeTarget : Action
    {
        /// <summary>
        /// Shared with the other tasks in the tree; this task writes its inSeekingProp flag as well
        /// as the wrapped role's targets.
        /// </summary>
        public SharedRoleComponent sharedRoleComponent;
        private RoleComponent _roleComponent;

        /// <summary>
        /// Task that switches the current role target to the first other role in
        /// beHitRoleComponents within the warning radius.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // A stopped role never retargets, and the task fails.
            if (!_roleComponent.IsStop())
            {
                // Order follows beHitRoleComponents; the first match wins, not the nearest.
                foreach (RoleComponent roleComponent in _roleComponent.beHitRoleComponents)
                {
                    // Strict less-than: a role exactly at the warning radius is not picked.
                    if (roleComponent != _roleComponent &&
                        Vector3.Distance(roleComponent.transform.localPosition, _roleComponent.transform.localPosition) <
                        _roleComponent.GetWarnRadius())
                    {
                        LogHelper.Log("改变了视野范围内的敌人");
                        _roleComponent.currentRoleTarget = roleComponent;
                        if (_roleComponent.currentPropTarget != null)
                        {
                            _roleComponent.currentPropTarget = null;
                            sharedRoleComponent.inSeekingProp = false;
                        }
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Failure;
        }
    }
}
