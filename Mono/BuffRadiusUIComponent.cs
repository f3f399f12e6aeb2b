/*
 * Shows the radius buff's total bonus as "+N%", computed from the count of item 2003 in the
 * temporary bag and the configured value for buff 2003.
 */
using Common;
using FairyGUI;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "BuffRadius")]
    public class BuffRadiusUIComponent : UIComponent
    {
        private GTextField _gTextField;
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _gTextField = mainView.GetChild("t1").asTextField;
        }

        public void UpdateBuff()
        {
            Model.Item item = GamePlayComponent.Instance.roleComponent.TempBagComponent.GetItem(2003);
            // Stacks add rather than compound, so a config value of 10 with three stacks shows
            // "+30%".
            _gTextField.text = string.Format("+{0}%",  ConfigComponent.Instance.Get<BuffConfig>(2003).value * item.count);
        }
    }
}
