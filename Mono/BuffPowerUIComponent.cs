/*
 * Shows buff 2001's bonus as a plus percentage that grows linearly with the stack count.
 */
using Common;
using FairyGUI;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "BuffPower")]
    public class BuffPowerUIComponent : UIComponent
    {
        private GTextField _gTextField;
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _gTextField = mainView.GetChild("t1").asTextField;
        }

        public void UpdateBuff()
        {
            Model.Item item = GamePlayComponent.Instance.roleComponent.TempBagComponent.GetItem(2001);
            // The text is the config value times the count, so value 10 with 3 stacks gives +30%.
            // No cap is applied.
            _gTextField.text = string.Format("+{0}%",  ConfigComponent.Instance.Get<BuffConfig>(2001).value * item.count);
        }
    }
}
