/*
 * Drives a role's trail, whose length in seconds is the state everything else depends on. Awake
 * caches the TrailRenderer and starts it at the configured default time. It also passes the owning
 * role to the child TriggerHeadMono and tints the trail through a MaterialPropertyBlock. AddTime
 * and ReduceTime clamp the change and go through SetTime, which also refreshes the role's warn and
 * retreat radii, the camera field of view for non-enemies, and the width. Awake requires the
 * parent to be a RoleComponent.
 */
using Common;
using Core;
using UnityEngine;

namespace Mono
{
    /// <summary>
    /// 拖尾
    /// </summary>
    public class TrailComponent : Unit
    {
        private TrailRenderer _trailRenderer;

        private RoleComponent _roleComponent;

        private MaterialPropertyBlock _materialPropertyBlock;

        private long _increase;

        public TrailRenderer trailRenderer => _trailRenderer;

        [CustomMethod]
        public void Awake(Transform transform)
        {
            base.Awake(transform);
            
            _trailRenderer = transform.GetComponent<TrailRenderer>();
            _trailRenderer.time = ConfigComponent.Instance.constantConfig.defaultTrailTime;
            // Width is refreshed directly rather than through SetTime, because SetTime uses
            // _roleComponent, which is not yet assigned here.
            RefreshWidth();
            
            _roleComponent = parent as RoleComponent;
            
            // Requires a TriggerHeadMono somewhere under this transform.
            transform.GetComponentInChildren<TriggerHeadMono>().roleComponent = _roleComponent;

            _materialPropertyBlock = new MaterialPropertyBlock();
            // The existing block is read first so that only _Color is overridden and other
            // properties are kept.
            _trailRenderer.GetPropertyBlock(_materialPropertyBlock);
            // The three-argument Color constructor gives an alpha of 1.
            _materialPropertyBlock.SetColor("_Color",new Color(_roleComponent.remoteControlConfig.trailColorR, _roleComponent.remoteControlConfig.trailColorG, _roleComponent.remoteControlConfig.trailColorB));
            _trailRenderer.SetPropertyBlock(_materialPropertyBlock);
        }

        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            _trailRenderer.Clear();
        }

        /// <summary>
        /// Width is scaled by the trail's time above the minimum over the configured time span.
        /// Example: time 4, min 2, max 10, widths 0.5 to 1.5 gives 0.5 + (2/8)*1.0 = 0.75.
        /// </summary>
        public void RefreshWidth()
        {
            //时间范围
            var timeRange = (ConfigComponent.Instance.constantConfig.maxTrailTime - ConfigComponent.Instance.constantConfig.minTrailTime);
            
            //宽度范围
            var widthRange = (ConfigComponent.Instance.constantConfig.maxTrialWidth  - ConfigComponent.Instance.constantConfig.minTrialWidth);
            
            //当前范围
            var extraWidth = ((_trailRenderer.time - ConfigComponent.Instance.constantConfig.minTrailTime) / timeRange) * widthRange;
            
            // Start and end widths are equal, so the trail keeps one width along its length.
            _trailRenderer.startWidth = _trailRenderer.endWidth = ConfigComponent.Instance.constantConfig.minTrialWidth + extraWidth;
        }

        /// <summary>
        /// 时间增加
        /// </summary>
        /// <param name="time"></param>
        public void AddTime(float time)
        {
            //时间上限 = 初始的最大+技能加成
            if (_trailRenderer.time+time > _roleComponent.roleInfo.maxTrailTime)
            {
                //时间达到上限
                SetTime(_roleComponent.roleInfo.maxTrailTime);
                // The cap is the role's own maximum, not the config value. Example: time 8 plus 5
                // with a maximum of 10 is set to 10.
                return;
            }

            SetTime(_trailRenderer.time + time);
        }

        /// <summary>
        /// 减时间
        /// </summary>
        /// <param name="time"></param>
        public void ReduceTime(float time)
        {
            //时间下限 谁都不行低于最小值
            if (_trailRenderer.time-time < ConfigComponent.Instance.constantConfig.minTrailTime)
            {
                //时间设为最小值
                SetTime(ConfigComponent.Instance.constantConfig.minTrailTime);
                // Example: time 3 minus 2 with a configured minimum of 2.5 is set to 2.5.
                return;
            }
            
            SetTime(_trailRenderer.time - time);
        }

        /// <summary>
        /// 复活
        /// </summary>
        public void Resurrection()
        {
            // Resetting through SetTime also restores the radii, field of view and width to match
            // the default time.
            SetTime(ConfigComponent.Instance.constantConfig.defaultTrailTime);
            _trailRenderer.emitting = true;
        }

        /// <summary>
        /// 设置时间
        /// </summary>
        /// <param name="time"></param>
        private void SetTime(float time)
        {
            if (time>_trailRenderer.time)
            {
                _trailRenderer.time = time;
            }
            else
            {
                _trailRenderer.time = time;
            }
            
            // Every change in trail time is followed by recomputing the role's radii.
            _roleComponent.SetWarnRadius();
            _roleComponent.SetRetreatRadius();
            
            if (!_roleComponent.isEnemy)
            {
                // Only roles not flagged as enemies adjust the camera field of view.
                _roleComponent.SetCameraFOV();
            }
            RefreshWidth();
        }
    }
}
