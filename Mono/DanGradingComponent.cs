/*
 * Mirrors the role's level and experience on every update: the level as text, exp over levelUpExp
 * as text, and a progress bar tweened toward the matching percentage.
 */
using Core;
using FairyGUI;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "DanGrading")]
    public class DanGradingComponent : UIComponent
    {
        private GTextField _starGTextField;
        private GTextField _progressGTextField;
        private GProgressBar _progressBar;
        private float _progress;
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _starGTextField = mainView.GetChild("n6").asTextField;
            _progressGTextField = mainView.GetChild("n5").asTextField;
            _progressBar = mainView.GetChild("n0").asProgress;
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            _starGTextField.text = GamePlayComponent.Instance.roleComponent.roleInfo.level.ToString();
            _progressGTextField.text = $"{GamePlayComponent.Instance.roleComponent.roleInfo.exp}/{GamePlayComponent.Instance.roleComponent.roleInfo.levelUpExp}";
            // Multiplying by 100f first makes the division floating point, so exp 30 of 120 gives
            // 25. A levelUpExp of zero yields infinity or NaN instead of throwing.
            _progress = 100f * GamePlayComponent.Instance.roleComponent.roleInfo.exp / GamePlayComponent.Instance.roleComponent.roleInfo.levelUpExp;
            _progressBar.TweenValue(_progress, 0.3f);
        }
    }
}
