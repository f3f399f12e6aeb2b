/*
 * Action that chases currentRoleTarget over the rectangular cell map. Each update ends early when
 * the target is missing, disposed or beyond the retreat radius, and each of these exits clears
 * inSeekingRole. If no seek is active, at most one order is queued and the role is not turning,
 * the task sets inSeekingRole. It then starts pathfinding from the cell three steps ahead in the
 * current direction. The callback accepts a path only if its first cell lies straight ahead, and
 * then queues the walked cells plus the path as AI orders. Otherwise the callback drops the
 * target.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Mono;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("我的")]
    [TaskDescription("普通的跟随敌人")]
    public class FollowEnemy : Action
    {
        public SharedRoleComponent sharedRoleComponent;
        private RoleComponent _roleComponent;
        /// <summary>
        /// Looked up on the first start and kept across restarts of the task.
        /// </summary>
        private RectMapComponent _rectMapComponent;
        /// <summary>
        /// Cleared and refilled by the pathfinding callback before being handed to AddAIOrder.
        /// </summary>
        private List<Vector3Int> _path;
        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
            if (_rectMapComponent == null) {
                _rectMapComponent = GamePlayComponent.Instance.rectMapComponent;
            }
            _path = new List<Vector3Int>();
        }

        public override TaskStatus OnUpdate()
        {
            // Captured by the pathfinding callback, which reuses it as its own walking cursor.
            Vector3Int cell;
            if (_roleComponent.currentRoleTarget == null)
            {
                sharedRoleComponent.inSeekingRole = false;
                return TaskStatus.Failure;
            }

            // A disposed target counts as finished and returns Success, while a missing or lost
            // target returns Failure.
            if (_roleComponent.currentRoleTarget.IsDisposed)
            {
                _roleComponent.currentRoleTarget = null;
                sharedRoleComponent.inSeekingRole = false;
                return TaskStatus.Success;
            }

            if (Vector3.Distance(_roleComponent.currentRoleTarget.transform.localPosition,
                    _roleComponent.transform.localPosition) > _roleComponent.GetRetreatRadius())
            {
                LogHelper.Log("丢失视野范围内的敌人");
                _roleComponent.currentRoleTarget = null;
                sharedRoleComponent.inSeekingRole = false;
                return TaskStatus.Failure;
            }

            // An active seek, more than one queued order or an ongoing turn each skip the search,
            // and the task just keeps Running.
            if (!sharedRoleComponent.InSeeking && 
                _roleComponent.orders.Count <= 1 &&
                !_roleComponent.inTurn)
            {
                sharedRoleComponent.inSeekingRole = true;
                var targetPos = _rectMapComponent.WorldToCell(_roleComponent.currentRoleTarget.transform.localPosition);
                
                // The search starts three neighbors ahead along currentInputDir; near collects the
                // cells from the current one up to, but not including, that start.
                var start = RectMapHelper.GetNeighbor(_roleComponent.currentCellPos,
                    _roleComponent.currentInputDir, 3);
                
                var near = new List<Vector3Int>();
                cell = _roleComponent.currentCellPos;
                while (cell != start)
                {
                    near.Add(cell);
                    cell = RectMapHelper.GetNeighbor(cell,
                        _roleComponent.currentInputDir, 1);
                }
                
                // When start equals the target's cell, no search is made, but inSeekingRole stays
                // set.
                if (start - targetPos != Vector3Int.zero)
                {
                    GamePlayComponent.Instance.rectMapComponent.Pathfinding(start,
                        targetPos, list =>
                        {
                            
                            if (list.Count > 0)
                            {
                                _path.Clear();
                                bool isStraightAhead = false;
                                cell = _roleComponent.currentCellPos;
                                // The first path cell counts as straight ahead only if it shares a
                                // row or column with the current cell and lies on the facing side;
                                // e.g. current (2,2) facing Up with list[0] = (2,5) qualifies, but
                                // (2,1) or (3,5) does not.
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
                                    // Adds the cells from the current one up to, not including,
                                    // list[0], then the path itself, so the queued orders begin at
                                    // the role's own cell.
                                    while (cell != list[0])
                                    {
                                        _path.Add(cell);
                                        cell = RectMapHelper.GetNeighbor(cell,
                                                _roleComponent.currentInputDir, 1);
                                    }
                                    _path.AddRange(list);
                                    _roleComponent.AddAIOrder(_path);
                                }
                                else
                                {
                                    // inSeekingRole is left set here; the next update sees the
                                    // null target and clears it.
                                    LogHelper.Log("无法找到通往目标道具的路线,抛弃目标");
                                    _roleComponent.currentRoleTarget = null;
                                }
                            }
                            else
                            {
                                // An empty path drops the target the same way.
                                LogHelper.Log("无法找到通往目标道具的路线,抛弃目标");
                                _roleComponent.currentRoleTarget = null;
                            }

                        },
                        near);
                }
            }

            // Running is returned both while a search is pending and when the gate skipped it.
            return TaskStatus.Running;
        }

        public override void OnPause(bool paused)
        {
            base.OnPause(paused);
        }


    }
}
