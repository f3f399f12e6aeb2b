/*
 * Drives a role toward its current prop target. Each update first checks the target and ends the
 * task when it is null, disposed or beyond the retreat radius, clearing both currentPropTarget and
 * the shared inSeekingProp flag. When the role is idle, the task raises the flag and asks the map
 * for an asynchronous path. The callback then queues a gap-free AI order or drops the target. The
 * role's target and orders, the shared flags and the reused _path list are the state the update
 * and the callback share.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Mono;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Task that chases currentPropTarget by pathfinding; its plan matches FollowEnemy but works on
    /// the prop target and flag.
    /// </summary>
    [TaskCategory("我的")]
    [TaskDescription("吃道具")]
    public class MoveToProp : Action
    {
        public SharedRoleComponent sharedRoleComponent;
        private RoleComponent _roleComponent;
        /// <summary>
        /// Assigned only while null, so it is looked up once and kept across later OnStart calls.
        /// </summary>
        private RectMapComponent _rectMapComponent;
        /// <summary>
        /// A fresh list each start; the callback clears and refills it before handing it to
        /// AddAIOrder.
        /// </summary>
        private List<Vector3Int> _path;
        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
            if (_rectMapComponent == null)
            {
                _rectMapComponent = GamePlayComponent.Instance.rectMapComponent;
            }
            _path = new List<Vector3Int>();
        }

        public override TaskStatus OnUpdate()
        {
            // Captured by the callback, which resets it from currentCellPos, so its value after
            // the near loop is not reused.
            Vector3Int cell;
            // With no prop target there is nothing to chase, so the flag is dropped and the task
            // fails.
            if (_roleComponent.currentPropTarget == null)
            {
                sharedRoleComponent.inSeekingProp = false;
                return TaskStatus.Failure;
            }

            // A disposed prop counts as success, since it was eaten or removed.
            if (_roleComponent.currentPropTarget.IsDisposed)
            {
                _roleComponent.currentPropTarget = null;
                sharedRoleComponent.inSeekingProp = false;
                return TaskStatus.Success;
            }

            // Compares local positions; for example, with a retreat radius of 6, a prop 7 units
            // away is abandoned.
            if (Vector3.Distance(_roleComponent.currentPropTarget.transform.localPosition,
                    _roleComponent.transform.localPosition) > _roleComponent.GetRetreatRadius())
            {
                LogHelper.Log("丢失视野范围内道具");
                _roleComponent.currentPropTarget = null;
                sharedRoleComponent.inSeekingProp = false;
                return TaskStatus.Failure;
            }

            // Plans only when idle: nothing being sought, at most one order queued, no turn
            // running.
            if (!sharedRoleComponent.InSeeking && 
                _roleComponent.orders.Count <= 1 &&
                !_roleComponent.inTurn)
            {
                // Raised before the search is requested and left set until a later target check
                // clears it.
                sharedRoleComponent.inSeekingProp = true;
                var targetPos =
                    _rectMapComponent.WorldToCell(_roleComponent.currentPropTarget.transform.localPosition);
                
                // Starts three cells ahead of the role in its facing direction; the cells in
                // between are passed as near.
                var start = RectMapHelper.GetNeighbor(_roleComponent.currentCellPos,
                    _roleComponent.currentInputDir, 3);
                
                // For example, at (2,5) facing Up with start at (2,8), the loop collects (2,5),
                // (2,6) and (2,7).
                var near = new List<Vector3Int>();
                cell = _roleComponent.currentCellPos;
                while (cell != start)
                {
                    near.Add(cell);
                    cell = RectMapHelper.GetNeighbor(cell,
                        _roleComponent.currentInputDir, 1);
                }
                
                // When the start cell is already the prop's cell, no search runs and the task just
                // keeps running.
                if (start - targetPos != Vector3Int.zero)
                {
                    GamePlayComponent.Instance.rectMapComponent.Pathfinding(start,
                        targetPos, list => {
                            if (list.Count > 0)
                            {
                                _path.Clear();
                                bool isStraightAhead = false;
                                cell = _roleComponent.currentCellPos;
                                // Accepts only a first path cell straight ahead in the facing
                                // direction; otherwise the target is dropped.
                                if (cell.x == list[0].x)
                                {
                                    if (cell.y < list[0].y && _roleComponent.currentInputDir == InputDirection.Up)
                                    {
                                        isStraightAhead = true;
                                    }
                                    else if (cell.y > list[0].y && _roleComponent.currentInputDir == InputDirection.Down)
                                    {
                                        isStraightAhead = true;
                                    }
                                }
                                else if (cell.y == list[0].y)
                                {
                                    if (cell.x > list[0].x && _roleComponent.currentInputDir == InputDirection.Left)
                                    {
                                        isStraightAhead = true;
                                    }
                                    else if (cell.x < list[0].x && _roleComponent.currentInputDir == InputDirection.Right)
                                    {
                                        isStraightAhead = true;
                                    }
                                }

                                if (isStraightAhead)
                                {
                                    // Adds the straight cells before list[0]; at (2,5) facing Up
                                    // with list[0] at (2,9), it adds (2,5) through (2,8).
                                    while (cell != list[0])
                                    {
                                        _path.Add(cell);
                                        cell = RectMapHelper.GetNeighbor(cell,
                                            _roleComponent.currentInputDir, 1);
                                    }
                                    _path.AddRange(list);
                                    // The queued order is the straight run followed by the whole
                                    // returned path.
                                    _roleComponent.AddAIOrder(_path);
                                }
                                else
                                {
                                    // The flag stays set here; later checks clear it once the
                                    // target is null.
                                    LogHelper.Log("无法找到通往目标道具的路线,抛弃目标");
                                    _roleComponent.currentPropTarget = null;
                                }
                            }
                            else
                            {
                                // An empty path also drops the target, and the flag again stays
                                // set.
                                LogHelper.Log("无法找到通往目标道具的路线,抛弃目标");
                                _roleComponent.currentPropTarget = null;
                            }

                        }, 
                        near);
                }
            }

            // Running covers waiting for the search, moving along an order, and waiting for the
            // role to become idle.
            return TaskStatus.Running;
        }

        /// <summary>
        /// Adds nothing to the base pause handling.
        /// </summary>
        public override void OnPause(bool paused)
        {
            base.OnPause(paused);
        }


    }
}
