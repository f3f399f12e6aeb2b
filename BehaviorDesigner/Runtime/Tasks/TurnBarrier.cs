/*
 * Action for turning after hitting a barrier. It re-checks both seek targets, abandons any prop
 * target and trims queued orders back to the first. If at most one order remains, it queues a turn
 * toward a direction that CloseBarrierDirection did not report and that differs from the current
 * one. A coin flip decides whether directions are scanned from 0 upward or from 3 downward, so
 * either end gets first choice. It always returns Success.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Core;
using Mono;
using Random = UnityEngine.Random;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("我的")]
    [TaskDescription("碰到障碍的转向")]
    public class TurnBarrier : Action
    {
        public SharedRoleComponent sharedRoleComponent;
        private RoleComponent _roleComponent;
        private Vector3 _targetPosition;
        private int _index;
        private List<InputDirection> _inputDirections;

        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            // Runs first, so targets that are disposed or out of range are cleared before this
            // task acts.
            sharedRoleComponent.CheckSeek();
            
            if (_roleComponent.currentPropTarget != null)
            {
                _roleComponent.currentPropTarget = null;
                sharedRoleComponent.inSeekingProp = false;
                // Removes every order after the first; the loop stops at once while a turn is in
                // progress, leaving the rest queued.
                while (_roleComponent.orders.Count > 1 && !_roleComponent.inTurn)
                {
                    _roleComponent.orders.RemoveAt(1);
                }
            }

            if (_roleComponent.orders.Count <= 1)
            {
                _inputDirections = _roleComponent.CloseBarrierDirection();
                if (RandomHelper.RandomInt(0, 2) != 0)
                {
                    // If every direction is blocked or current, no order is added and the task
                    // still succeeds.
                    for (int i = 0; i < 4; i++)
                    {
                        var direction = (InputDirection)i;
                        if (!_inputDirections.Contains(direction)
                            && _roleComponent.currentInputDir != direction)
                        {
                            // Each turn also gets a random sign of 1 or -1 as its second argument,
                            // as in Patrol.
                            _roleComponent.AddOrder(direction,
                                RandomHelper.RandomInt(0, 2) == 0 ? 1 : -1);
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 3; i >= 0; i--)
                    {
                        var direction = (InputDirection)i;
                        if (!_inputDirections.Contains(direction)
                            && _roleComponent.currentInputDir != direction)
                        {
                            _roleComponent.AddOrder(direction,
                                RandomHelper.RandomInt(0, 2) == 0 ? 1 : -1);
                            break;
                        }
                    }
                }
            }

            return TaskStatus.Success;
        }
    }
}
