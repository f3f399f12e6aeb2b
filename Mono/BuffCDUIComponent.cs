/*
 * Shows the total reduction from stacked buff 2004 as a negative percentage.
 */
using Common;
using FairyGUI;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "BuffCD")]
    public class BuffCDUIComponent : UIComponent
    {
        private GTextField _gTextField;
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _gTextField = mainView.GetChild("t1").asTextField;
        }

        public void UpdateBuff()
        {
            Model.Item item = GamePlayComponent.Instance.roleComponent.TempBagComponent.GetItem(2004);
            float remaining = 1;
            float value = 0;
            // Each stack takes the config percentage of what is left, not of the whole. With value
            // 10 and two stacks, 0.1 and then 0.09 are taken, giving 0.19 and the text -19% after
            // the int cast truncates.
            for (int i = 0; i < item.count; i++)
            {
                float v = remaining * ConfigComponent.Instance.Get<BuffConfig>(2004).value * 0.01f;
                remaining -= v;
                value += v;
            }
            _gTextField.text = string.Format("-{0}%", (int) (value * 100));
        }
    }
}
