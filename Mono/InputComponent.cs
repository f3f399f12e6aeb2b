/*
 * Reads mouse or touch as one button: a press records an anchor point and time, and a fast drag
 * more than 20 pixels from the anchor yields a direction. Each change of direction dispatches
 * OnTouchMove with that direction and a sign telling which way the drag circles the screen centre.
 * The same direction is not sent again until release or a RoleTurnEnd event clears the last one.
 * Presses that start over UI are ignored until release, and a short, small release only logs a
 * tap.
 */
using Core;
using UnityEngine;

namespace Mono
{
    /// <summary>
    /// Turns mouse or touch drags into OnTouchMove events carrying a direction and a rotation
    /// sign.
    /// </summary>
    public class InputComponent : Entity
    {
        public static InputComponent Instance { get; set; }
        private Vector3 _pressPos;
        private Vector3 _upPos;
        private long _pressTime;
        private long _responseTime;
        private long _upTime;
        private RaycastHit2D _raycastHit2D;
        /// <summary>
        /// Set when a press starts over UI; it blocks drag handling until release.
        /// </summary>
        private bool _isPointerUI;

        private float _lastAngle;
        private InputDirection _currentInputDir;
        private InputDirection _lastInputDir = InputDirection.None;
        [CustomMethod(CustomMethodType.Awake)]
        public async void Awake()
        {
            Instance = this;
            EventManager.Instance.AddEventListener(CustomEventType.RoleTurnEnd, OnMoveEnd);
        }
        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                _pressPos = Input.mousePosition;
                _pressTime = TimeHelper.ClientNow();
                if (RaycastUtilities.PointerIsOverUI(Input.mousePosition))
                {
                    _isPointerUI = true;
                }
            }
            if (Input.GetKey(KeyCode.Mouse0) && !_isPointerUI && Vector2.Distance(PositionHelper.V2(Input.mousePosition), _pressPos) > 20)
            {
                _responseTime = TimeHelper.ClientNow();
                // If more than 50 ClientNow units have passed since the anchor was set, the anchor
                // moves to the current point and no event fires, so only quick swipes count.
                if (_responseTime - _pressTime > 50)
                {
                    _pressPos = Input.mousePosition;
                    _pressTime = _responseTime;
                    return;
                }
                _currentInputDir = PositionHelper.GetDirection((Input.mousePosition - _pressPos).normalized);
                // A repeated direction sends nothing, so one held drag yields one event per change
                // of direction.
                if (_currentInputDir != _lastInputDir)
                {
                    // The sign is 1 for a drag running counterclockwise around the screen centre,
                    // with mouse y counting up from the bottom: right in the lower half, up in the
                    // right half, left in the upper half, down in the left half. The opposite side
                    // gives -1.
                    int dir = 1;
                    switch (_currentInputDir)
                    {
                        case InputDirection.Right:
                            dir = Input.mousePosition.y < Screen.height * 0.5f ? 1 : -1;
                            break;
                        case InputDirection.Up:
                            dir = Input.mousePosition.x > Screen.width * 0.5f ? 1 : -1;
                            break;
                        case InputDirection.Left:
                            dir = Input.mousePosition.y > Screen.height * 0.5f ? 1 : -1;
                            break;
                        case InputDirection.Down:
                            dir = Input.mousePosition.x < Screen.width * 0.5f ? 1 : -1;
                            break;
                    }
                    EventManager.Instance.Dispatch(CustomEventType.OnTouchMove, _currentInputDir, dir);
                    _lastInputDir = _currentInputDir;
                    // The anchor moves to the current point so the next direction is measured from
                    // here.
                    _pressTime = _responseTime;
                    _pressPos = Input.mousePosition;
                }

            }
            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                _upPos = Input.mousePosition;
                _upTime = TimeHelper.ClientNow();
                _lastInputDir = InputDirection.None;
                if (!_isPointerUI)
                {
                    _isPointerUI = false;
                    _upPos = Input.mousePosition;
                    _upTime = TimeHelper.ClientNow();
                    // A tap is a release within 10 pixels of the anchor and under 300 ClientNow
                    // units after it.
                    if (Vector2.Distance(_upPos, _pressPos) < 10 && _upTime - _pressTime < 300)
                    {
                        if (!RaycastUtilities.PointerIsOverUI(Input.mousePosition))
                            LogHelper.Log("点击屏幕");
                    }
                }
                else
                {
                    _isPointerUI = false;
                }
                // Cleared only after the tap check, which measures from the press position.
                _pressPos = Vector2.zero;
            }
        }
        private void OnMoveEnd(CustomEventArgs eventArgs)
        {
            // Clearing lets the same direction be dispatched again after a turn ends.
            _lastInputDir = InputDirection.None;
        }
    }
}
