/*
 * Action that caches the shared role on start and fails on every update without changing any
 * state.
 */
using UnityEngine;
using Core;
using Mono;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("我的")]
    [TaskDescription("回收")]
    public class Recycle : Action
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
            return TaskStatus.Failure;
        }
        /// <summary>
        /// Pausing adds nothing beyond the base behavior.
        /// </summary>
        public override void OnPause(bool paused)
        {
            base.OnPause(paused);
        }
    }
}
