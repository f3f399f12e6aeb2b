/*
 * Shows saved career statistics on the glory panel. Awake binds four label and value text pairs
 * inside child n0. Init then fills the game-count and kill-count values from the player data held
 * by PlayerPrefsServices before the base initialization runs.
 */
using Core;
using FairyGUI;
using Model;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "Glory")]
    public class GloryComponent :  UIComponent
    {
        private GComponent _gComponent;
        
        private GTextField _gameCountNameGTextField;
        private GTextField _gameCountGTextField;
        
        private GTextField _winCountNameTextField;
        private GTextField _winCountTextField;

        private GTextField _killNameGTextField;
        private GTextField _killGTextField;
        
        private GTextField _singleKillNameGTextField;
        private GTextField _singleKillGTextField;
        
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            
            // All fields are looked up inside n0, not mainView. The pairs are n5/n6, n7/n8, n9/n12
            // and n10/n13, so the kill value and single-kill label ids are not adjacent.
            _gComponent = mainView.GetChild("n0").asCom;

            _gameCountNameGTextField = _gComponent.GetChild("n5").asTextField;
            
            _gameCountGTextField = _gComponent.GetChild("n6").asTextField;
            
            _winCountNameTextField = _gComponent.GetChild("n7").asTextField;
            
            _winCountTextField = _gComponent.GetChild("n8").asTextField;
            
            _killNameGTextField = _gComponent.GetChild("n9").asTextField;
            
            _killGTextField = _gComponent.GetChild("n12").asTextField;
            
            _singleKillNameGTextField = _gComponent.GetChild("n10").asTextField;
            
            _singleKillGTextField = _gComponent.GetChild("n13").asTextField;
        }
        
        public override CTask<bool> Init()
        {
            _gameCountGTextField.text = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.playCount.ToString();
            _killGTextField.text = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.killCount.ToString();
            return base.Init();
        }
    }
}
