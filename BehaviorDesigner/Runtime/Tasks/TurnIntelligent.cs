/*
 * Action that steers the role away from nearby map edges. It re-checks seek targets and abandons
 * any prop target, but does not trim orders. When at most one order is queued, it fetches edge
 * directions from CloseEdgeDirection(5). If the current heading is not already moving away from an
 * edge with no barrier within 5, it queues a turn. The turn goes to the first direction, scanned
 * upward or downward at random, that is neither an edge direction nor the current one. It always
 * returns Success.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Mono;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("我的")]
    [TaskDescription("聪明的转向")]
    public class TurnIntelligent : Action
    {
        public SharedRoleComponent sharedRoleComponent;
        private RoleComponent _roleComponent;
        private Vector3 _targetPosition;
        private int _index;
        /// <summary>
        /// Refilled on each update that gets past the order check; the private helpers read it and
        /// assume it is current.
        /// </summary>
        private List<EdgeDirection> _closeEdgeDirections;

        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
        }

        public override TaskStatus OnUpdate()
        {
            sharedRoleComponent.CheckSeek();
            
            // Unlike TurnBarrier, queued orders are left as they are.
            if (_roleComponent.currentPropTarget != null)
            {
                _roleComponent.currentPropTarget = null;
                sharedRoleComponent.inSeekingProp = false;
            }

            if (_roleComponent.orders.Count <= 1)
            {
                _closeEdgeDirections = _roleComponent.CloseEdgeDirection(5);
                // A heading directly away from an edge, with no barrier within 5, counts as good
                // and adds no turn.
                if (!IsTheSameDirection(_roleComponent.currentInputDir))
                {
                    if (RandomHelper.RandomInt(0, 2) != 0)
                    {
                        // If every direction is an edge direction or the current one, nothing is
                        // queued.
                        for (int i = 0; i < 4; i++)
                        {
                            var direction = (InputDirection)i;
                            if (!IsContainDirection(direction)
                                && _roleComponent.currentInputDir != direction)
                            {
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
                            if (!IsContainDirection(direction)
                                && _roleComponent.currentInputDir != direction)
                            {
                                _roleComponent.AddOrder(direction,
                                    RandomHelper.RandomInt(0, 2) == 0 ? 1 : -1);
                                break;
                            }
                        }
                    }
                }
            }

            return TaskStatus.Success;
        }

        /// <summary>
        /// Linear scan: true when any listed edge carries this input direction.
        /// </summary>
        private bool IsContainDirection(InputDirection inputDirection)
        {
            foreach (EdgeDirection ed in _closeEdgeDirections)
            {
                if (ed.inputDirection == inputDirection)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the given direction is opposite some listed edge and IsHaveBarrier(direction,
        /// 5) is false.
        /// </summary>
        private bool IsTheSameDirection(InputDirection inputDirection)
        {
            // Requires at least one entry; an empty list throws at index 0.
            var edgeDirection = _closeEdgeDirections[0];
            foreach (EdgeDirection ed in _closeEdgeDirections)
            {
                // Strict less-than keeps the earliest of several edges with equal length.
                if (ed.length < edgeDirection.length)
                {
                    edgeDirection = ed;
                }
            }
            
            // The nearest edge is tested first; the loop below applies the same test to every
            // edge, including the nearest.
            if (IsReverseEdge(edgeDirection, inputDirection) && !_roleComponent.IsHaveBarrier(inputDirection, 5))
            {
                return true;
            }

            foreach (EdgeDirection ed in _closeEdgeDirections)
            {
                if (IsReverseEdge(ed, inputDirection) && !_roleComponent.IsHaveBarrier(inputDirection, 5))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only for the four opposite pairs, e.g. edge Up with input Down; any other pairing
        /// returns false.
        /// </summary>
        private bool IsReverseEdge(EdgeDirection edgeDirection, InputDirection inputDirection)
        {
            switch (edgeDirection.inputDirection)
            {
                case InputDirection.Up:
                    if (inputDirection == InputDirection.Down)
                    {

                            return true;
                    }

                    break;
                case InputDirection.Left:
                    if (inputDirection == InputDirection.Right)
                    {
                            return true;
                    }

                    break;
                case InputDirection.Down:
                    if (inputDirection == InputDirection.Up)
                    {

                            return true;
                    }

                    break;
                case InputDirection.Right:
                    if (inputDirection == InputDirection.Left)
                    {
                            return true;
                    }

                    break;
            }
            return false;
        }
    }
}
