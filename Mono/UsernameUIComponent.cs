/*
 * Keeps a name label attached to a role on screen. InitWith binds the role and sets the name and,
 * for enemies only, a distance text. UpdatePos must then be called repeatedly, and it closes the
 * label once the role is disposed. Friendly labels and on-screen enemies ease toward the role's
 * screen position plus its height offset. An enemy beyond the screen margins and closer than 50 is
 * pinned to the border along the line from the screen centre and rotated.
 */
using Core;
using FairyGUI;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "Username")]
    public class UsernameUIComponent:UIComponent
    {
        private GTextField _nameTextField;
        private GTextField _disTextField;

        private RoleComponent _roleComponent;

        private Vector2 _rawScreenPos;
        private Vector2 _screenPos;
        /// <summary>
        /// Captured once when the type is first used, so later changes to the screen size do not
        /// move it.
        /// </summary>
        private static Vector2 _center = new Vector2(Screen.width*0.5f, Screen.height*0.5f);
        static float _xOffset = 30;
        static float _yOffset = 10;

        private float _x;
        private float _y;

        /// <summary>
        /// The name colour is recomputed only when the role's kill count differs from this cached
        /// value, which starts at 0.
        /// </summary>
        private int _killCount = 0;

        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _nameTextField=mainView.GetChild("n0").asTextField;
            _disTextField=mainView.GetChild("n1").asTextField;
        }

        public void InitWith(RoleComponent roleComponent)
        {
            _nameTextField.text = roleComponent.roleInfo.name;

            _roleComponent = roleComponent;
            
            _disTextField.visible = _roleComponent.isEnemy;

            if (_roleComponent.isEnemy)
            {
                _disTextField.text = string.Format("{0}m",RectMapHelper.Distance(GamePlayComponent.Instance.roleComponent.currentCellPos, _roleComponent.currentCellPos));
            }
        }

        public void UpdatePos()
        {
            // InitWith must have run first, or _roleComponent is null here.
            if ( _roleComponent.IsDisposed)
            {
                Close();
                return;
            }

            if (_killCount != _roleComponent.roleInfo.killCount)
            {
                _killCount = _roleComponent.roleInfo.killCount;
                _nameTextField.color = ColorHelper.GetMapNameColor(_roleComponent.roleInfo.killCount);
            }
            
            _rawScreenPos = _screenPos = PositionHelper.Unity2FGUI(_roleComponent.transform.position);
            if (!_roleComponent.isEnemy)
            {
                mainView.xy = Vector2.Lerp(mainView.xy, _rawScreenPos + _roleComponent.height, Time.deltaTime * 10);
                return;
            }
            
            _disTextField.text = string.Format("{0}m",RectMapHelper.Distance(GamePlayComponent.Instance.roleComponent.currentCellPos, _roleComponent.currentCellPos));
            _screenPos = PositionHelper.Unity2FGUI(_roleComponent.transform.position);
            // After the flip and the subtraction, the position is relative to the screen centre
            // with y pointing up. The offsets leave a 30 by 10 margin inside each edge.
            _screenPos.y = Screen.height - _screenPos.y;
            _screenPos -= _center;

            if (_screenPos.x > _center.x - _xOffset || _screenPos.x < _xOffset - _center.x
                                                    || _screenPos.y > _center.y - _yOffset ||
                                                    _screenPos.y < _yOffset - _center.y)
            {
                if (RectMapHelper.Distance(GamePlayComponent.Instance.roleComponent.currentCellPos,_roleComponent.currentCellPos)<50)
                {
                    // When |k| is below the screen's height-to-width ratio, the ray from the
                    // centre leaves through a side edge, so x is clamped; otherwise y is clamped.
                    // Example on 1000×600: relative (800, 200) gives k 0.25, x clamps to 470, y is
                    // 117.5, and the label lands at (970, 182.5).
                    float k = _screenPos.y / _screenPos.x;
                    if ((k>0 && k<1f*Screen.height/Screen.width)||(k<0&& k>-1f*Screen.height/Screen.width))
                    {
                        if (_screenPos.x > _center.x - _xOffset)
                        {
                            _x = _center.x - _xOffset;
                        }else if (_screenPos.x < _xOffset - _center.x)
                        {
                            _x = _xOffset - _center.x;
                        }

                        _y = k * _x;
                        _screenPos = new Vector2(_x+_center.x, _center.y-_y);
                    }
                    else
                    {
                        if (_screenPos.y > _center.y - _yOffset)
                        {
                            _y = _center.y - _yOffset;
                        }else if (_screenPos.y < _yOffset - _center.y)
                        {
                            _y = _yOffset - _center.y;
                        }

                        _x = _y / k;
                        _screenPos = new Vector2(_x+_center.x, _center.y-_y);
                    }

                    mainView.xy = _screenPos;
                    Vector2 a = Vector2.up;
                    Vector2 b = (_screenPos - _center);
                    // Example: a label pinned straight right of centre gives SignedAngle(up,
                    // right) of -90, so the rotation is -270.
                    mainView.rotation = Vector2.SignedAngle(a, b.normalized) - 180;
                    return;
                }
            }

            // Reached when the enemy is inside the margins or 50 or more away; the faster rate of
            // 20 and the zero rotation undo any edge pinning.
            mainView.xy = Vector2.Lerp(mainView.xy, _rawScreenPos + _roleComponent.height, Time.deltaTime * 20);
            mainView.rotation = 0;
        }

        [CustomMethod(CustomMethodType.Destroy)]
        public void Destroy()
        {

        }

    }
}
