/*
 * Drives an on-screen joystick in a FairyGUI view and reports a direction through three callbacks.
 * Awake finds the knob and button, records the knob's rest position as _origin and hides the view.
 * A touch begin records the press point. Touch moves turn mouse motion into a direction scaled by
 * the rest position, clamp it and move the knob. While the stick is pressed, Update sends the
 * latest direction to onTouchMove every frame, and a touch end resets the knob.
 */
using Core;
using FairyGUI;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Joystick", resource = "Main")]
    public class Joystick : UIComponent
    {
        public GButton joystickButton;
        public GImage joystickCenter;
        private bool _isPressed;
        private Vector2 _pressPos;
        private Vector2 _upPos;
        private Vector2 _direction;
        private Vector2 _origin;
        public System.Action onTouchBegin;
        public System.Action<Vector2> onTouchMove;
        public System.Action onTouchEnd;

        public override void Awake(GComponent view)
        {
            base.Awake(view);
            joystickCenter = view.GetChild("joystick_center").asImage;
            _origin = joystickCenter.xy;
            joystickButton = view.GetChild("joystick").asButton;
            joystickButton.onTouchBegin.Add(OnTouchBegin);
            joystickButton.onTouchMove.Add(OnTouchMove);
            joystickButton.onTouchEnd.Add(OnTouchEnd);
            SetVisible(false, Vector2.zero);
        }

        public void SetVisible(bool value, Vector2 position)
        {
            mainView.visible = value;
            // The view is centered on the given position by subtracting half its size.
            mainView.xy = position - mainView.size / 2;
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            if (_isPressed)
            {
                onTouchMove?.Invoke(_direction);
            }
        }

        private void OnTouchBegin()
        {
            _isPressed = true;
            _pressPos = Input.mousePosition;
            onTouchBegin?.Invoke();
        }

        private void OnTouchMove()
        {
            // Moves of 10 pixels or less are ignored, so the previous direction is kept.
            if (Vector2.Distance(Input.mousePosition.V2(), _pressPos) > 10)
            {
                _direction = Input.mousePosition.V2() - _pressPos;
                // The offset is scaled by the knob's rest coordinates. With a rest of (50,50), a
                // move of (30,-20) gives (0.6,-0.4), while (80,0) gives (1.6,0), which the next
                // step normalizes to (1,0).
                _direction = new Vector2(_direction.x / _origin.x, _direction.y / _origin.y);
                if (Mathf.Abs(_direction.x) > 1 || Mathf.Abs(_direction.y) > 1)
                {
                    _direction = _direction.normalized;
                }
                joystickCenter.x = _origin.x + _direction.x * _origin.x;
                // The y term is subtracted because Unity screen y grows upward while FairyGUI y
                // grows downward.
                joystickCenter.y = _origin.y - _direction.y * _origin.y;
                // The reference point moves to the current pointer, so each direction is measured
                // from the last accepted sample rather than from the first press.
                _pressPos = Input.mousePosition;
            }
        }

        private void OnTouchEnd()
        {
            _isPressed = false;
            // Snaps the knob back to rest, with no direction, before listeners hear the release.
            joystickCenter.xy = _origin;
            _direction = Vector2.zero;
            onTouchEnd?.Invoke();
        }
    }
}
