/*
 * Shows the stack count of buff item 2002 from the temporary bag and spreads the three icon
 * objects to match.
 */
using Common;
using FairyGUI;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "BuffBullet")]
    public class BuffBulletUIComponent : UIComponent
    {
        private GTextField _gTextField;
        private GObject _n0;
        private GObject _n1;
        private GObject _n2;
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _gTextField = mainView.GetChild("t1").asTextField;
            _n0 = mainView.GetChild("n0");
            _n1 = mainView.GetChild("n1");
            _n2 = mainView.GetChild("n2");
        }

        public void UpdateBuff()
        {
            Model.Item item = GamePlayComponent.Instance.roleComponent.TempBagComponent.GetItem(2002);
            // Only counts 1 and 2 are handled. One stack hides the middle icon and places the
            // outer two at -12 and 12. Two stacks show it and widen the outer two to -18 and 18.
            // Any other count leaves the view as it was.
            switch (item.count)
            {
                case 1:
                    _gTextField.text = "+1";
                    _n1.visible = false;
                    _n0.x = -12;
                    _n2.x = 12;
                    break;
                case 2:
                    _gTextField.text = "+2";
                    _n1.visible = true;
                    _n0.x = -18;
                    _n2.x = 18;
                    break;
            }
        }
    }
}
