/*
 * Action that wanders. A countdown is reduced by the behavior manager's update interval each tick.
 * When it reaches zero and no seek is active, the task queues a random direction order and resets
 * the countdown. It always returns Running.
 */
using Core;
using Mono;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{

    [TaskCategory("我的")]
    [TaskDescription("巡逻")]
    public class Patrol : Action
    {
        public SharedRoleComponent sharedRoleComponent;
        private RoleComponent _roleComponent;
        private Vector3 _targetPosition;
        private float _time;
        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // _time starts at 0, so the first update already issues an order; during a seek it
            // keeps falling below zero, so an order fires as soon as the seek ends.
            _time -= BehaviorManager.instance.UpdateIntervalSeconds;
            if (_time <= 0 && !sharedRoleComponent.InSeeking)
            {
                // Next move after 0 to 3 seconds; the clockwise sign is 1 or -1 at even odds.
                _time = RandomHelper.RandomFloat(0f, 3f);
                var clockwise = RandomHelper.RandomInt(0, 2) == 0 ? 1 : -1;
                _roleComponent.AddOrder((InputDirection)RandomHelper.RandomInt(0, 4),
                            clockwise);
            }

            return TaskStatus.Running;
        }
        public override void OnPause(bool paused)
        {
            base.OnPause(paused);
        }
    }
}
