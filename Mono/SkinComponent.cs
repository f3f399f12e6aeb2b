/*
 * Drives a skin screen with two horizontal looping carousels, one for drone skins and one for
 * controller skins. Awake binds the view children, and Init, which must run after it, splits skin
 * configs by type, fills each list and scrolls it to the saved skin. Each scroll runs an effect
 * handler that scales items around the view centre, stores the selected index in
 * _selectedDroneIndex or _selectedRemoteIndex, and updates the hint text and button. The select
 * buttons read those indexes: an owned skin is saved to player data, and a locked one can be
 * granted through a rewarded ad.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using FairyGUI;
using Model;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "Skin")]
    public class SkinComponent : UIComponent
    {
        private GButton _closeGButton;
        private GButton _selectDroneGButton;
        private GButton _selectRemoteGButton;

        private GList _droneGList;
        private GList _remoteGList;
        private GTextField _droneGTextField;
        private GTextField _remoteGTextField;

        /// <summary>
        /// Skin configs set the list length, the unlock task and the unlock type. The parallel
        /// DroneConfig and RemoteControlConfig arrays supply the icon, item and saved ID for the
        /// same index.
        /// </summary>
        private List<SkinConfig> _droneSkinConfigs;
        private List<SkinConfig> _remoteControlSkinConfigs;
        private DroneConfig[] _droneConfigs;
        private RemoteControlConfig[] _remoteControlConfigs;

        private Transition _t0;
        private Transition _t1;
        
        private GTextField _selectDroneGTextField;
        private GTextField _selectRemoteGTextField;

        
        /// <summary>
        /// Written by the scroll effect handlers and read by the select buttons; it stays 0 until a
        /// scroll event sets it.
        /// </summary>
        private int _selectedDroneIndex;
        private int _selectedRemoteIndex;
        
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _closeGButton=mainView.GetChild("n6").asButton;
            _closeGButton.onClick.Add(OnClickClose);
             
            _selectDroneGButton=mainView.GetChild("n2").asButton;
            _selectDroneGButton.onClick.Add(OnSelectDrone);
            _selectRemoteGButton=mainView.GetChild("n1").asButton;
            _selectRemoteGButton.onClick.Add(OnSelectRemote);

            // list1 holds drones and list2 holds controllers.
            _droneGList=mainView.GetChild("list1").asList;
            _remoteGList=mainView.GetChild("list2").asList;

            _droneGTextField=mainView.GetChild("n7").asTextField;
            _remoteGTextField=mainView.GetChild("n8").asTextField;

            // The buttons' own label fields switch between the select text and the ad-unlock text
            // as the selection moves.
            _selectDroneGTextField=_selectDroneGButton.GetChild("n0").asTextField;
            _selectRemoteGTextField=_selectRemoteGButton.GetChild("n0").asTextField;

            _t0 = mainView.GetTransition("t0");
            _t1 = mainView.GetTransition("t1");

        }

        /// <summary>
        /// Skin configs are split by type: 1 goes to drones, 2 to controllers; any other type is
        /// skipped.
        /// </summary>
        public override CTask<bool> Init()
        {
            _droneSkinConfigs = new List<SkinConfig>();
            _remoteControlSkinConfigs = new List<SkinConfig>();
            foreach (var skinConfig in ConfigComponent.Instance.GetAll<SkinConfig>())
            {
                if (skinConfig.type == 1)
                {
                    _droneSkinConfigs.Add(skinConfig);
                }else if (skinConfig.type == 2)
                {
                    _remoteControlSkinConfigs.Add(skinConfig);
                }
            }

            _droneConfigs = ConfigComponent.Instance.GetAll<DroneConfig>();
            _remoteControlConfigs = ConfigComponent.Instance.GetAll<RemoteControlConfig>();
            
            // Looping lists repeat their items, so one item index appears at several scroll
            // positions.
            _droneGList.SetVirtualAndLoop();
            _droneGList.itemRenderer = (int index, GObject obj)=>DroneItemRenderer(index,obj);
            // The item count follows the filtered skin list, so a renderer index runs from 0 to
            // Count - 1.
            _droneGList.numItems = _droneSkinConfigs.Count; 
            // Tapping an item scrolls the carousel to it.
            _droneGList.scrollItemToViewOnClick = true;
            // The handler runs on every scroll change, recomputing the scales and the selection.
            _droneGList.scrollPane.onScroll.Add(DroneDoSpecialEffect);
            
            
            _remoteGList.SetVirtualAndLoop();
            _remoteGList.itemRenderer = (int index, GObject obj)=>RemoteItemRenderer(index,obj);
            _remoteGList.numItems = _remoteControlSkinConfigs.Count; 
            _remoteGList.scrollItemToViewOnClick = true;
            _remoteGList.scrollPane.onScroll.Add(RemoteDoSpecialEffect);


            // Scrolls so the saved drone sits beside the first visible slot; the effect handler
            // reads the selection as first visible + 1.
            int droneID = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.droneID ;
            // If no skin config matches the saved ID, the list is not scrolled.
            for (int i = 0; i < _droneSkinConfigs.Count; i++)
            {
                if (droneID == _droneSkinConfigs[i].configID)
                {
                    // The slot left of the first skin is the last one, at Count - 1 in the loop.
                    if (i == 0)
                    {
                        _droneGList.ScrollToView(_droneSkinConfigs.Count - 1);
                    }
                    else
                    {
                        // Example: a saved drone at i 3 scrolls index 2 into view, so the first
                        // visible item is 2 and the handler selects 2 + 1 = 3.
                        _droneGList.ScrollToView(i - 1);
                    }
                    break;
                }
            }
        
            int remoteControlID = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.remoteControlID;
            // Same placement rule as the drone loop, using the saved controller ID.
            for (int i = 0; i < _remoteControlSkinConfigs.Count; i++)
            {
                if (remoteControlID == _remoteControlSkinConfigs[i].configID)
                {
                    if (i == 0)
                    {
                        _remoteGList.ScrollToView(_remoteControlSkinConfigs.Count - 1);
                    }
                    else
                    {
                        _remoteGList.ScrollToView(i - 1);
                    }
                    break;
                }
            }
            

            return base.Init();
        }

        /// <summary>
        /// The renderer index picks from _droneConfigs while the list count comes from
        /// _droneSkinConfigs; both arrays are assumed to be in the same order.
        /// </summary>
        private void DroneItemRenderer(int index,GObject item)
        {
            // A new SkinItem is created on the row object on every render call, including when the
            // looping list renders a row again.
            var skinItem = UIManager.Instance.CreateGComponent<SkinItem>(item.asCom, this);
            skinItem.InitWithDrone(_droneConfigs[index]);
        }

        private void RemoteItemRenderer(int index,GObject item)
        {
            var skinItem = UIManager.Instance.CreateGComponent<SkinItem>(item.asCom, this);
            skinItem.InitWithRemote(_remoteControlConfigs[index]);
        }

        /// <summary>
        /// Scales items by their distance from the view centre: an item centred exactly gets 1.24,
        /// and one a full width or more away gets 1.
        /// </summary>
        private void DroneDoSpecialEffect()
        {
            // midX is the view centre in list content coordinates: the scroll offset plus half the
            // view width.
            float midX = _droneGList.scrollPane.posX + _droneGList.viewWidth / 2;
            int cnt = _droneGList.numChildren;
            for (int i = 0; i < cnt; i++)
            {
                GObject obj = _droneGList.GetChildAt(i);
                // dist is the gap between the view centre and this child's centre, in the same
                // coordinates.
                float dist = Mathf.Abs(midX - obj.x - obj.width / 2);
                if (dist > obj.width) //no intersection
                    obj.SetScale(1, 1);
                else
                {
                    // Example: with dist at half the item width, scale is 1 + 0.5 * 0.24 = 1.12.
                    float scale = 1 + (1 - dist / obj.width) * 0.24f;
                    obj.SetScale(scale, scale);
                }
            }

            // Selection is the item after the first visible one, wrapped to 0 when it passes the
            // last index.
            _selectedDroneIndex = _droneGList.GetFirstChildInView()+1;
            // Example: with 5 skins and the first visible item at 4, index 5 wraps to 0.
            if (_selectedDroneIndex >= _droneSkinConfigs.Count)
            {
                _selectedDroneIndex = 0;
            }

            
            // An owned skin clears the hint and offers the select button; a locked one shows its
            // unlock task text.
            if (BagComponent.Instance.GetItem(_droneConfigs[_selectedDroneIndex].itemID).count > 0)
            {
                _droneGTextField.text = String.Empty;
                _selectDroneGButton.visible = true;
                _selectDroneGTextField.text = LanguageHelper.GetLanguage(1205);
            }
            else
            {
                // The locked hint formats the unlock task's message with its finishValue and
                // appends text 1207.
                var taskConfig = ConfigComponent.Instance.Get<TaskConfig>(_droneSkinConfigs[_selectedDroneIndex].unlockTask);
                _droneGTextField.text =
                    String.Format(LanguageHelper.GetLanguage(taskConfig.message),taskConfig.finishValue) + LanguageHelper.GetLanguage(1207);
                // Only unlockType 2 can be unlocked by watching an ad, so only then does the
                // button stay visible.
                if (_droneSkinConfigs[_selectedDroneIndex].unlockType == 2)
                {
                    // For unlockType 2 the button reads 1206 plus 1207, and pressing it takes the
                    // ad path in OnSelectDrone.
                    _selectDroneGButton.visible = true;
                    _selectDroneGTextField.text = LanguageHelper.GetLanguage(1206)+LanguageHelper.GetLanguage(1207);
                }
                else
                {
                    // With the button hidden for other unlock types, the task hint is the only
                    // route to unlocking.
                    _selectDroneGButton.visible = false;
                }
            }

        }
        
        /// <summary>
        /// Same centre scaling and selection rule as the drone carousel, applied to controllers.
        /// </summary>
        private void RemoteDoSpecialEffect()
        {
            float midX = _remoteGList.scrollPane.posX + _remoteGList.viewWidth / 2;
            int cnt = _remoteGList.numChildren;
            for (int i = 0; i < cnt; i++)
            {
                GObject obj = _remoteGList.GetChildAt(i);
                float dist = Mathf.Abs(midX - obj.x - obj.width / 2);
                if (dist > obj.width) //no intersection
                    obj.SetScale(1, 1);
                else
                {
                    float scale = 1 + (1 - dist / obj.width) * 0.24f;
                    obj.SetScale(scale, scale);
                }
            }
            
            // Wraps to 0 past the last controller index, as in the drone handler.
            _selectedRemoteIndex = _remoteGList.GetFirstChildInView()+1;
            if (_selectedRemoteIndex >= _remoteControlSkinConfigs.Count)
            {
                _selectedRemoteIndex = 0;
            }
            
            // Ownership is judged by the bag count of the controller's item, as it is for drones.
            if (BagComponent.Instance.GetItem(_remoteControlConfigs[_selectedRemoteIndex].itemID).count > 0)
            {
                _remoteGTextField.text = String.Empty;
                _selectRemoteGButton.visible = true;
                _selectRemoteGTextField.text = LanguageHelper.GetLanguage(1205);
            }
            else
            {
                var taskConfig = ConfigComponent.Instance.Get<TaskConfig>(_remoteControlSkinConfigs[_selectedRemoteIndex].unlockTask);
                _remoteGTextField.text =
                    string.Format(LanguageHelper.GetLanguage(taskConfig.message),taskConfig.finishValue) + LanguageHelper.GetLanguage(1207);
                if (_remoteControlSkinConfigs[_selectedRemoteIndex].unlockType == 2)
                {
                    _selectRemoteGButton.visible = true;
                    _selectRemoteGTextField.text = LanguageHelper.GetLanguage(1206)+LanguageHelper.GetLanguage(1207);
                }
                else
                {
                    // Controller skins whose unlockType is not 2 get no button.
                    _selectRemoteGButton.visible = false;
                }
            }
        }
        
        /// <summary>
        /// An owned drone is saved as the current choice; a locked one is unlocked by granting its
        /// item after a completed rewarded ad.
        /// </summary>
        private void OnSelectDrone()
        {
            // Ownership is checked again at click time, so a skin granted by an ad is saved on the
            // next press.
            if (BagComponent.Instance.GetItem(_droneConfigs[_selectedDroneIndex].itemID).count > 0)
            {
                // The saved value is the DroneConfig ID, the same ID that Init compares with each
                // skin config's configID.
                Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.droneID =
                    _droneConfigs[_selectedDroneIndex].ID;
                Singleton<PlayerPrefsServices>.sharedInstance.Save();
                // RefreshCustomImage is dispatched after the save so that listeners can react to
                // the new choice.
                Core.Singleton<EventManager>.Instance.Dispatch(CustomEventType.RefreshCustomImage);
            }
            else
            {
                if (ATSDKComponent.Instance.IsADReady())
                {
                    ATSDKComponent.Instance.ShowRewardedAD((b) =>
                    {
                        // The item is granted only when the ad callback reports success.
                        if(b)
                        {
                            // Granting one item makes the bag count positive, and the button text
                            // switches to the select text. The drone ID itself is saved only on a
                            // later press.
                            BagComponent.Instance.AddItem(_droneConfigs[_selectedDroneIndex].itemID, 1);
                            _selectDroneGTextField.text =LanguageHelper.GetLanguage(1205);
                        }
                    });
                }
                else
                {
                    // When no ad is ready, a tip is shown and a new ad load is requested.
                    UIManager.Instance.ShowTips(LanguageHelper.GetLanguage(1208));
                    ATSDKComponent.Instance.PreLoadRewarded(false);
                }
            }
        }
        
        /// <summary>
        /// Controller counterpart of OnSelectDrone.
        /// </summary>
        private void OnSelectRemote()
        {
            if (BagComponent.Instance.GetItem(_remoteControlConfigs[_selectedRemoteIndex].itemID).count > 0)
            {
                // Stores the RemoteControlConfig ID, which Init later matches against the
                // controller skin configIDs.
                Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.remoteControlID =
                    _remoteControlConfigs[_selectedRemoteIndex].ID;
                Singleton<PlayerPrefsServices>.sharedInstance.Save();
                Core.Singleton<EventManager>.Instance.Dispatch(CustomEventType.RefreshCustomImage);
            }
            else
            {
                if (ATSDKComponent.Instance.IsADReady())
                {
                    ATSDKComponent.Instance.ShowRewardedAD((b) =>
                    {
                        if(b)
                        {
                            // A successful ad grants one controller item; remoteControlID is saved
                            // only when the button is pressed again.
                            BagComponent.Instance.AddItem(_remoteControlConfigs[_selectedRemoteIndex].itemID, 1);
                            _selectRemoteGTextField.text =LanguageHelper.GetLanguage(1205);
                        }
                    });
                }
                else
                {
                    UIManager.Instance.ShowTips(LanguageHelper.GetLanguage(1208));
                    ATSDKComponent.Instance.PreLoadRewarded(false);
                }
            }
        }
        
        private void OnClickClose()
        {
            Close();
        }
    }
}
