/*
 * One live ranking row: InitWithRoleInfo shows it with the kill count, the name, a color chosen by
 * kill count and a width that grows with kills, and InitWithNoData hides it.
 */
using Core;
using FairyGUI;
using Model;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "RealtimeRankWidget")]
    public class RealtimeRankWidget : UIComponent
    {
        private GTextField _nameGTextField;

        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _nameGTextField = mainView.GetChild("n1").asTextField;
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
            
        }

        public void InitWithRoleInfo(RoleInfo roleInfo, int maxKill)
        {
            if (!mainView.visible)
            {
                mainView.visible = true;
            }
            
            _nameGTextField.text = string.Format("{0} kill - {1}", roleInfo.killCount, roleInfo.name);
            _nameGTextField.color = ColorHelper.GetNameColor(roleInfo.killCount);

            // When the leader has more than six kills, each kill past the first adds 150 / maxKill
            // by integer division, so a leader with 10 gives 15 and a 10-kill row is 150 + 9 * 15
            // = 285 wide. Otherwise each kill past the first adds 30, so 6 kills give 300 and 0
            // kills are clamped to 150.
            if (maxKill > 6)
            { 
                mainView.width = System.Math.Max(150, 150 + (roleInfo.killCount - 1) * (150 / maxKill)); 
                return;
            }

            var width = 150 + (roleInfo.killCount - 1) * 30;
            if (width < 150)
            {
                width = 150;
            }
            mainView.width = width;
        }

        public void InitWithNoData()
        {
            mainView.visible = false;
        }
    }
}
