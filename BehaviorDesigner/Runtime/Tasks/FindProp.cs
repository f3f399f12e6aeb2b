/*
 * Conditional that picks a prop target when the role has none. It first promotes a live
 * nextPropTarget. It then ranks every undisposed prop inside the warning radius by distance,
 * skipping props on shrinking tiles when intelligence is above 0. The nearest type-4 prop wins
 * outright. Otherwise intelligence above 1 takes the nearest prop, and lower intelligence takes a
 * random one. Success means a prop from the scan was assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Core;
using Mono;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskCategory("我的")]
    [TaskDescription("警戒范围内寻找是否有道具")]
    public class FindProp : Conditional
    {
        public SharedRoleComponent sharedRoleComponent;
        private RoleComponent _roleComponent;

        /// <summary>
        /// Keyed by distance, so iteration runs nearest first; a prop at exactly the same distance
        /// as one already stored is skipped, because Add would throw on a duplicate key.
        /// </summary>
        private SortedDictionary<float, PropComponent> _propComponents;
        private float _dis;
        public override void OnStart()
        {
            base.OnStart();
            _roleComponent = sharedRoleComponent.GetValue() as RoleComponent;
            _propComponents = new SortedDictionary<float, PropComponent>();
        }

        public override TaskStatus OnUpdate()
        {
            if (!_roleComponent.IsStop())
            {
                // With a prop target already set, nothing is scanned and the task fails.
                if (_roleComponent.currentPropTarget == null)
                {
                    if (_roleComponent.nextPropTarget != null && !_roleComponent.nextPropTarget.IsDisposed)
                    {
                        // The promotion stays even if the scan finds nothing and the task returns
                        // Failure; if the scan finds props, its choice overwrites it.
                        _roleComponent.currentPropTarget = _roleComponent.nextPropTarget;
                    }
                    // Cleared each run because the dictionary lives across updates.
                    _propComponents.Clear();
                    foreach (PropComponent pc in GamePlayComponent.Instance.allPropComponents)
                    {
                        _dis = Vector3.Distance(pc.transform.localPosition,
                            _roleComponent.transform.localPosition);
                        if (!pc.IsDisposed && _dis< _roleComponent.GetWarnRadius())
                        {
                            if (_roleComponent.intelligence > 0)
                            {
                                if (!GamePlayComponent.Instance.rectMapComponent.IsShrinkageTile(pc.transform.position)
                                    && !_propComponents.ContainsKey(_dis))
                                {
                                    _propComponents.Add(_dis, pc);
                                }
                            }
                            else if (!_propComponents.ContainsKey(_dis))
                            {
                                _propComponents.Add(_dis, pc);
                            }
                        }
                    }

                    if (_propComponents.Count > 0)
                    {
                        LogHelper.Log("锁定视野范围内的道具");
                        // Ascending distance means the first type-4 prop found is also the nearest
                        // type-4 prop.
                        foreach (KeyValuePair<float,PropComponent> p in _propComponents)
                        {
                            if (p.Value.itemConfig.type == 4)
                            {
                                _roleComponent.currentPropTarget = p.Value;
                                return TaskStatus.Success;
                            }
                        }
                        
                        if (_roleComponent.intelligence > 1)
                        {
                            _roleComponent.currentPropTarget = _propComponents.First().Value;
                        }
                        else
                        {
                            // A random entry from the distance-sorted set, so nearer props get no
                            // preference at this intelligence.
                            _roleComponent.currentPropTarget = _propComponents.ElementAt(RandomHelper.RandomInt(0,_propComponents.Count)).Value;
                        }
                        return TaskStatus.Success;
                    }
                }
            }
            return TaskStatus.Failure;
        }
    }
}
