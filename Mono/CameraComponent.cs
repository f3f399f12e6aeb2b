/*
 * Drives the main camera toward a target transform in one of two modes, chosen by the last call.
 * LookAt only turns the camera to face the target each frame. LookFront moves the camera smoothly
 * to the target position plus an offset and eases the orthographic size toward the value from
 * SetFOV, and Pause halts both modes without dropping the target.
 */
using Core;
using UnityEngine;

namespace Mono
{
    public class CameraComponent : Entity
    {
        private Transform _transform;
        private Transform _currentTarget;
        private float _targetFOV;
        private Vector3 _offset;
        private bool _isPause;
        public bool isPause
        {
            get
            {
                return _isPause;
            }
        }
        /// <summary>
        /// Zero until a Look call; afterwards 1 rotates toward the target and 2 follows it with an
        /// offset.
        /// </summary>
        private int _lookType;
        public Camera mainCamera;
        public static CameraComponent Instance { get; set; }

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake()
        {
            Instance = this;
            mainCamera = Camera.main;
            if (mainCamera != null)
            {
                _transform = mainCamera.transform;
            }
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            // Camera.main may not exist yet, so Update retries Awake each frame and skips all work
            // until a camera is found.
            if (mainCamera == null)
            {
                Awake();
                return;
            }

            if (_currentTarget != null && !_isPause)
            {
                if (_lookType == 1)
                {
                    _transform.LookAt(_currentTarget);
                }
                else if (_lookType == 2)
                {
                    // The factor deltaTime*2 is about 0.033 at 60 fps, so each frame covers
                    // roughly 3% of the remaining gap, slowing as the camera nears the target.
                    _transform.position = Vector3.Lerp(_transform.position, _currentTarget.position + _offset, Time.deltaTime * 2f);
                    // Size eases at half the position rate, with a factor of deltaTime.
                    mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, _targetFOV, Time.deltaTime);
                }
            }
        }
        private float _totalDis;
        private Vector3 _pos;
        private Vector3 _dir;
        private float _count;
        public void Pause()
        {
            _isPause = true;
        }
        public void Resume()
        {
            _isPause = false;
        }

        public void LookAt(Transform tf)
        {
            _lookType = 1;
            _currentTarget = tf;
        }
        public void LookFront(Transform tf, Vector3 offset, bool immediate = false)
        {
            _lookType = 2;
            _currentTarget = tf;
            _offset = offset;
            if (immediate)
                _transform.position = _currentTarget.position + _offset;
        }
        /// <summary>
        /// The value is applied as orthographicSize, not as a perspective field of view.
        /// </summary>
        public void SetFOV(float value, bool immediate = false)
        {
            _targetFOV = value;
            if (immediate)
                mainCamera.orthographicSize = _targetFOV;
        }
    }
}
