/*
 * Fills one row of a ranking list with a rank label, level, name and kill count. InitWithData
 * takes these values from a RoleInfo. InitWithNoData keeps the rank label but shows placeholders
 * for a slot that has no player.
 */
using Core;
using FairyGUI;
using Common;
using Model;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "RankWidget")]
    public class RankWidget : UIComponent
    {
        private GTextField _rankGTextField;
        private GTextField _starGTextField;
        private GTextField _nameGTextField;
        private GTextField _killCountGTextField;
        
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _rankGTextField = mainView.GetChild("n2").asTextField;
            _starGTextField = mainView.GetChild("n6").asTextField;
            _nameGTextField = mainView.GetChild("n3").asTextField;
            _killCountGTextField = mainView.GetChild("n7").asTextField;
        }
        
        /// <summary>
        /// Ranks 1 to 3 get their own strings, and any other rank is formatted into string 1020.
        /// </summary>
        public void InitWithData(RoleInfo roleInfo)
        {
            switch (roleInfo.rank)
            {
                case 1 :
                    _rankGTextField.text = LanguageHelper.GetLanguage(1017);
                    break;
                case 2 :
                    _rankGTextField.text = LanguageHelper.GetLanguage(1018);
                    break;
                case 3 :
                    _rankGTextField.text = LanguageHelper.GetLanguage(1019);
                    break;
                default:
                    // The rank number is passed as the format argument. For rank 5, for example, 5
                    // is formatted into string 1020.
                    _rankGTextField.text = string.Format(LanguageHelper.GetLanguage(1020), roleInfo.rank);
                    break;
            }
            
            // The star field shows the role's level.
            _starGTextField.text = roleInfo.level.ToString();
            _nameGTextField.text = roleInfo.name;

            // A zero kill count shows an empty field and keeps the earlier color.
            if (roleInfo.killCount == 0)
            {
                _killCountGTextField.text = string.Empty;
                return;
            }
            _killCountGTextField.text = string.Format(LanguageHelper.GetLanguage(1010), roleInfo.killCount);
            // The color depends on the kill count, and the same helper colors the live rank
            // widget.
            _killCountGTextField.color = ColorHelper.GetNameColor(roleInfo.killCount);
        }
        
        /// <summary>
        /// Uses the same rank mapping as InitWithData, so an empty row still shows its position
        /// label.
        /// </summary>
        public void InitWithNoData(int rank)
        {
            switch (rank)
            {
                case 1 :
                    _rankGTextField.text = LanguageHelper.GetLanguage(1017);
                    break;
                case 2 :
                    _rankGTextField.text = LanguageHelper.GetLanguage(1018);
                    break;
                case 3 :
                    _rankGTextField.text = LanguageHelper.GetLanguage(1019);
                    break;
                default:
                    _rankGTextField.text = string.Format(LanguageHelper.GetLanguage(1020), rank);
                    break;
            }
            // The placeholders stand in for rows that have no player data.
            _starGTextField.text = "??";
            _nameGTextField.text = "??";
            // The kill field is cleared, and its color is left as it was.
            _killCountGTextField.text = string.Empty;
        }
    }
}
