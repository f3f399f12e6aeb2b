/*
 * Conditional that locks onto the first role in the game-wide role list that lies strictly inside
 * this role's warning radius. It stores that role as currentRoleTarget and returns Success. Unlike
 * ChangeTarget, it scans all roles rather than beHitRoleComponents, and it leaves the prop target
 * untouched.
 */
using UnityEngine;
using Core;
using Mono;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("我的")]
    [TaskDescription("警戒范围内寻找是否有敌人")]
    public class FindEnemy : Conditional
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
            // Stopped roles fail without scanning.
            if (!_roleComponent.IsStop())
            {
                // List order decides the pick, not distance, and the role's own entry is skipped.
                foreach (RoleComponent roleComponent in GamePlayComponent.Instance.allRoleComponents)
                {
                    if (roleComponent != _roleComponent &&
                        Vector3.Distance(roleComponent.transform.localPosition, _roleComponent.transform.localPosition) <
                        _roleComponent.GetWarnRadius())
                    {
                        LogHelper.Log("锁定视野范围内的敌人");
                        _roleComponent.currentRoleTarget = roleComponent;
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Failure;
        }
    }
}
