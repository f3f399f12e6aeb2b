/*
 * Builds the end-of-match results screen: a rank ribbon and title, a ranking list with one row per
 * role, and restart and return buttons. Awake looks up the child objects, allocates the row
 * widgets and starts InitWithData, which loads the Main package, fills the title and list and runs
 * a countdown on the restart label. While the screen is shown, each RefreshPlayersInfo event fills
 * the next list row from the bottom. The two buttons either start a new match or load the main UI
 * and record the finished match's kills in the saved player data, and a flag on each ignores
 * repeat clicks while its await is pending.
 */
using System;
using Common;
using Core;
using FairyGUI;
using Model;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "Settlement")]
    public class SettlementComponent : UIComponent
    {
        private GLoader _labelLoader;
        private GTextField _rankGTextField;
        private GList _gList;
        private GButton _restartButton;
        private GButton _returnButton;
        
        /// <summary>
        /// Indexed by list row, filled lazily by ItemRenderer and refilled by UpdateRankList, so
        /// both must map a row to roleInfos the same way.
        /// </summary>
        private RankWidget[] _rankWidgets;
        private Transition _t0;

        #region 防止重复跳转

        /// <summary>
        /// Each flag is set before an awaited step and cleared after it, so a click that arrives
        /// while that await is pending returns at once.
        /// </summary>
        private bool _markRestart = false;
        private bool _markReturn = false;

        #endregion
        
        public override async void Awake(GComponent view)
        {
            base.Awake(view);
            
            _labelLoader=mainView.GetChild("n21").asLoader;
            _rankGTextField=mainView.GetChild("n16").asTextField;
            _gList=mainView.GetChild("n17").asList;
            // The list calls this for each row once InitWithData sets numItems.
            _gList.itemRenderer = (int index, GObject obj)=>ItemRenderer(index,obj);
            
            _restartButton=mainView.GetChild("n14").asButton;
            _restartButton.onClick.Add(OnClickRestart);
            
            _returnButton=mainView.GetChild("n22").asButton;
            _returnButton.onClick.Add(OnClickReturn);
            
            
            // Sized to hold one widget per list row; Define.RoleCount must not exceed 32 or
            // ItemRenderer indexes past the end.
            _rankWidgets = new RankWidget[32];
            _t0=mainView.GetTransition("t0");
            
            // InitWithData is async void and is not awaited, so Awake returns before the package
            // load, title and list setup finish.
            InitWithData();

            Game.Instance.root.RemoveComponent<InputComponent>();
        }

        public override void Show()
        {
            base.Show();
            // Show adds this listener and Hide removes it with the same method group, so the two
            // must stay paired or the list updates twice per event.
            Core.Singleton<EventManager>.Instance.AddEventListener(CustomEventType.RefreshPlayersInfo,UpdateRankList);

            // A rewarded ad is shown only when the player's roleInfo has ADMark set and the SDK
            // reports an ad ready; the result callback is empty, so nothing here depends on how
            // the ad ends.
            if (GamePlayComponent.Instance.roleComponent.roleInfo.ADMark)
            {
                if(ATSDKComponent.Instance.IsADReady())
                {
                    ATSDKComponent.Instance.ShowRewardedAD((b) =>
                    {
                    });
                }
            }
        }

        /// <summary>
        /// Rows fill from the bottom: with Define.RoleCount 10 and 3 roleInfos left, index 7 shows
        /// roleInfos[2].
        /// </summary>
        private void UpdateRankList(CustomEventArgs customEventArgs)
        {
            // Each time the event fires, the row at RoleCount - Count is filled and scrolled into
            // view, so entries appear as players drop out.
            int index = Define.RoleCount-GamePlayComponent.Instance.roleInfos.Count;
            _rankWidgets[index].InitWithData(GamePlayComponent.Instance.roleInfos[Define.RoleCount-index-1]);
            _gList.ScrollToView(index);
        }

        public override void Hide()
        {
            base.Hide();
            Core.Singleton<EventManager>.Instance.RemoveEventListener(CustomEventType.RefreshPlayersInfo,UpdateRankList);
        }

        private void ItemRenderer(int index,GObject item)
        {
            // A widget is created on the first render of its row and reused on later renders of
            // that index.
            if (_rankWidgets[index] == null)
            {
                _rankWidgets[index] = UIManager.Instance.CreateGComponent<RankWidget>(item.asCom, this);
            }
            
            // Row index maps to roleInfos[RoleCount - index - 1]; rows without a matching entry get a
            // placeholder numbered index + 1.
            if (GamePlayComponent.Instance.roleInfos.Count > 0 && Define.RoleCount-index <= GamePlayComponent.Instance.roleInfos.Count)
            {
                _rankWidgets[index].InitWithData(GamePlayComponent.Instance.roleInfos[Define.RoleCount-index-1]);
            }
            else
            {
                // Example with RoleCount 10 and 3 entries: rows 7 to 9 show roleInfos[2] down to
                // roleInfos[0], and rows 0 to 6 get placeholders numbered 1 to 7.
                _rankWidgets[index].InitWithNoData(index+1);
            }
        }

        private async void OnClickRestart()
        {
            if (_markRestart)
            {
                return;
            }

            _markRestart = true;
            
            // The finished match's kills are added before StartGame replaces the player.
            Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.killCount += GamePlayComponent.Instance.roleComponent.roleInfo.killCount;
            // Close and the play-count increment wait until StartGame completes.
            await GamePlayComponent.Instance.StartGame();
            
            _markRestart = false;
            
            Close();
            Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.playCount++;
        }

        private async void OnClickReturn()
        {
            if (_markReturn)
            {
                return;
            }

            _markReturn = true;
            
            // The stats below are recorded only after the main UI has loaded, and the roleInfo
            // read then still belongs to the finished match because StartAIGame runs later.
            await UIManager.Instance.LoadingAndOpen<MainUIComponent>(false);
            
            _markReturn = false;
            
            Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.killCount+=GamePlayComponent.Instance.roleComponent.roleInfo.killCount;
            if (GamePlayComponent.Instance.gamePlayModel ==GamePlayModel.EatChicken)
            {
                // Single-match kill counts are overwritten rather than added up, then reported to
                // task 6 or 7 depending on the mode.
                Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.model1SingleKillCount=
                    GamePlayComponent.Instance.roleComponent.roleInfo.killCount;
                TaskComponent.Instance.Finish(6,Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.model1SingleKillCount);
            }else if (GamePlayComponent.Instance.gamePlayModel ==GamePlayModel.BigFight)
            {
                Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.model2SingleKillCount=
                    GamePlayComponent.Instance.roleComponent.roleInfo.killCount;
                TaskComponent.Instance.Finish(7,Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.model2SingleKillCount);
            }
            // The backdrop match starts only after the finished match is booked under its own mode.
            GamePlayComponent.Instance.StartAIGame();
            
            if (UIManager.Instance.GetComponent<GameUIComponent>() != null)
            {
                UIManager.Instance.GetComponent<GameUIComponent>().Close();
            }
            
            Close();
        }

        private void RefreshTitle()
        {
            // Ranks 1 to 3 each get their own ribbon and text. Any other rank gets the blue ribbon
            // and text 1020 formatted with the rank, so rank 7 passes 7 into its placeholder.
            switch (GamePlayComponent.Instance.roleComponent.roleInfo.rank)
            {
                case 1:
                    _labelLoader.url=UIPackage.GetItemURL("Main", "Label_Ribbon00_Color_Red");
                    break;
                case 2:
                    _labelLoader.url=UIPackage.GetItemURL("Main", "Label_Ribbon00_Color_Purple");
                    break;
                case 3:
                    _labelLoader.url=UIPackage.GetItemURL("Main", "Label_Ribbon00_Color_Orange");
                    break;
                default:
                    _labelLoader.url=UIPackage.GetItemURL("Main", "Label_Ribbon00_Color_Blue");
                    break;
            }
            
            switch (GamePlayComponent.Instance.roleComponent.roleInfo.rank)
            {
                case 1:
                    _rankGTextField.text = LanguageHelper.GetLanguage(1017);
                    
                    // A win with zero kills reports task 3.
                    if (GamePlayComponent.Instance.roleComponent.roleInfo.killCount == 0)
                    {
                        TaskComponent.Instance.Finish(3,1);
                    }
                    
                    if (GamePlayComponent.Instance.gamePlayModel ==GamePlayModel.EatChicken)
                    {
                        // This increment runs on every RefreshTitle call for a rank-1 result, and
                        // InitWithData makes one such call per screen.
                        Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.model1winCount++;
                        TaskComponent.Instance.Finish(1,Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.model1winCount);
                    }else if (GamePlayComponent.Instance.gamePlayModel ==GamePlayModel.BigFight)
                    {
                        Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.model2winCount++;
                        TaskComponent.Instance.Finish(2,Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.model2winCount);
                    }
                    break;
                case 2:
                    _rankGTextField.text = LanguageHelper.GetLanguage(1018);
                    break;
                case 3:
                    _rankGTextField.text = LanguageHelper.GetLanguage(1019);
                    break;
                default:
                    _rankGTextField.text =string.Format(LanguageHelper.GetLanguage(1020),GamePlayComponent.Instance.roleComponent.roleInfo.rank);
                    break;
            }
        }

        public async void InitWithData()
        {
            // RefreshTitle sets loader URLs from the Main package, so it has to wait until that
            // package is added.
            await UIManager.Instance.AddPackageAsync("Main");
            RefreshTitle();

            // Setting numItems makes the list render its rows through ItemRenderer, which needs
            // _rankWidgets allocated in Awake first.
            _gList.numItems = Define.RoleCount;

            // The countdown starts at 5, and each tick callback lowers it and rewrites the label,
            // so it reads 5, then 4 and so on. The other callback drops the number and plays
            // transition t0.
            int time = 5;
            _restartButton.GetChild("n5").asTextField.text =
                LanguageHelper.GetLanguage(1015) + time.ToString();

            TimerComponent.Instance.AddTimer(1000, () =>
            {
                this._restartButton.GetChild("n5").asTextField.text =
                    LanguageHelper.GetLanguage(1015);
                this._t0.Play();
            }, 5, () =>
            {
                time--;
                this._restartButton.GetChild("n5").asTextField.text =
                    LanguageHelper.GetLanguage(1015) + time.ToString();
            });
            // Saving here keeps any win count that RefreshTitle incremented.
            Singleton<PlayerPrefsServices>.sharedInstance.Save();
        }
    }
}
