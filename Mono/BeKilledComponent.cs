/*
 * Shows the killer's name on a pop-up with a five-second countdown on its ad button. The caller's
 * callback gets false when the countdown runs out, or true when the player taps the button, which
 * also sets the role's ad mark. Awake must run before InitWithData, since InitWithData writes to
 * the fields Awake fills.
 */
using System;
using Core;
using Common;
using FairyGUI;
using Model;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "BeKilled")]
    public class BeKilledComponent : UIComponent
    {
        private GTextField _nameTextField;
        private GButton _adGButton;
        private TimerEntity _timerEntity;
        private Action<bool> _callback;
        private RoleInfo _roleInfo;
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _nameTextField = mainView.GetChild("n24").asTextField;
            _adGButton = mainView.GetChild("n13").asButton;
            _adGButton.onClick.Add(OnClickAD);
        }

        public void InitWithData(RoleInfo roleInfo, RoleInfo killerRoleInfo, Action<bool> callback)
        {
            _roleInfo = roleInfo;
            _callback = callback;
            _nameTextField.text = killerRoleInfo.name;
            // Both lambdas below capture this counter, so each tick lowers the same value the
            // label shows: 5, then 4, then 3, and so on.
            int time = 5;
            _adGButton.GetChild("n5").asTextField.text = LanguageHelper.GetLanguage(1021) + time;
            _timerEntity = TimerComponent.Instance.AddTimer(1000, () =>
            {
                _callback?.Invoke(false);
                Close();
            }, 5, () =>
            {
                time -= 1;
                _adGButton.GetChild("n5").asTextField.text = LanguageHelper.GetLanguage(1021) + time;
            });
        }

        /// <summary>
        /// Disposes the countdown timer before reporting true. Nulling the field keeps a later tap
        /// from disposing it again.
        /// </summary>
        private void OnClickAD()
        {
            if (_timerEntity != null)
            {
                _timerEntity.Dispose();
                _timerEntity = null;
            }

            UIManager.Instance.ShowTips("广告将会在游戏结算时候播放");
            _roleInfo.ADMark = true;
            _callback?.Invoke(true);
            Close();
        }
    }
}
