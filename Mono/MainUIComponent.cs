/*
 * Drives the main menu screen. Awake finds the child widgets and hooks up their handlers. Init
 * loads the saved player preferences into those widgets and subscribes to RefreshCustomImage so
 * the skin preview can change later. The sound, vibration, name, language and mode handlers only
 * change the in-memory preferences; within this class, the preferences are written out only when
 * the settings panel is toggled. Starting a game awaits StartGame before closing the menu. Close
 * removes the skin listener and closes any open stats window.
 */
using FairyGUI;
using UnityEngine;
using Core;
using Common;
using Model;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "Main")]
    public class MainUIComponent : UIComponent
    {
        /// <summary>
        /// The settings and glory buttons are hooked to onChanged, so they act as toggles and their
        /// selected state decides what the handler does.
        /// </summary>
        private GButton _startGameButton;
        private GButton _settingButton;
        private GButton _gloryButton;
        
        /// <summary>
        /// The sound and vibration buttons each have two icons: n6 is shown when the setting is on
        /// and n7 when it is off.
        /// </summary>
        private GButton _audioButton;
        private GButton _vibrationButton;
        private GButton _languageButton;

        private GButton _toggleButton;
        
        /// <summary>
        /// Clicking anywhere on this container opens the skin window. Its two loaders show the
        /// drone and remote control that are currently saved.
        /// </summary>
        private GComponent _gComponent;
        
        private GLoader _droneGLoader;
        private GLoader _controlGLoader;

        private GTextInput _gTextInput;
        
        /// <summary>
        /// _t0 plays when the settings panel opens and _t1 when it closes.
        /// </summary>
        private Transition _t0;
        private Transition _t1;
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _startGameButton = mainView.GetChild("b1").asButton;
            _settingButton = mainView.GetChild("b2").asButton;
            _gloryButton = mainView.GetChild("b3").asButton;
            // The name input and the sound, vibration and language buttons are nested inside child
            // n63.
            _gTextInput = mainView.GetChild("n63").asCom.GetChild("n53").asTextInput;
            _audioButton = mainView.GetChild("n63").asCom.GetChild("n59").asButton;
            _vibrationButton = mainView.GetChild("n63").asCom.GetChild("n60").asButton;
            _languageButton = mainView.GetChild("n63").asCom.GetChild("n61").asButton;
            _toggleButton = mainView.GetChild("n66").asButton;
            _gComponent = mainView.GetChild("n68").asCom;
            _droneGLoader = _gComponent.GetChild("n1").asLoader;
            _controlGLoader = _gComponent.GetChild("n0").asLoader;
            _t0 = mainView.GetTransition("t0");
            _t1 = mainView.GetTransition("t1");


            // Handlers are added once in Awake, and Close does not remove them.
            _startGameButton.onClick.Add(OnClickStartGame);
            _settingButton.onChanged.Add(OnClickSetting);
            _gloryButton.onChanged.Add(OnClickGlory);
            _audioButton.onClick.Add(OnClickAudio);
            _vibrationButton.onClick.Add(OnClickVibration);
            _languageButton.onClick.Add(OnClickLanguage);
            // The name is stored only when the input is submitted. Text that is typed but never
            // submitted is not kept.
            _gTextInput.onSubmit.Add(OnSubmitName);
            _toggleButton.onClick.Add(OnClickToggle);
            _gComponent.onClick.Add(OnClickControl);
        }

        public override CTask<bool> Init()
        {
            _gTextInput.text = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.playerName;
            _languageButton.GetChild("n7").text = LanguageHelper.GetLanguageAbbr();
            // The two icons always show opposite values, so only one of them is visible at a time.
            _audioButton.GetChild("n6").visible = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.audio;
            _audioButton.GetChild("n7").visible = !Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.audio;
            _vibrationButton.GetChild("n6").visible = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.vibration;
            _vibrationButton.GetChild("n7").visible = !Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.vibration;
            // Play mode 0 shows string 1203, and any other value shows 1204.
            if (Singleton<PlayerPrefsServices>.sharedInstance.playerExtensionData.gamePlayModel == 0)
            {
                _toggleButton.GetChild("n0").text = LanguageHelper.GetLanguage(1203);
            }
            else
            {
                _toggleButton.GetChild("n0").text = LanguageHelper.GetLanguage(1204);
            }
            
            // Added on every Init; Close removes it.
            Core.Singleton<EventManager>.Instance.AddEventListener(CustomEventType.RefreshCustomImage, RefreshSkin);
            // RefreshSkin ignores its argument, so null is passed. The direct call fills the
            // loaders right away, before any RefreshCustomImage event arrives.
            RefreshSkin(null);
            return base.Init();
        }
        
        private async void RefreshSkin(CustomEventArgs eventArgs)
        {
            // The drone and remote control configs are looked up by the ids saved in the player
            // data.
            var drone = ConfigComponent.Instance.Get<DroneConfig>(Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.droneID);
            var remoteControlConfig =
                ConfigComponent.Instance.Get<RemoteControlConfig>(
                    Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.remoteControlID);
            
            // Each loader URL is built from the "Main" package and the item name taken from the
            // config.
            _droneGLoader.url = UIPackage.GetItemURL("Main", drone.droneName);
            _controlGLoader.url = UIPackage.GetItemURL("Main", remoteControlConfig.controlName);
        }

        private bool _markStartGame = false;
        
        /// <summary>
        /// _markStartGame blocks double taps while StartGame is awaited. The play count goes up
        /// only after the game has started and this menu has closed.
        /// </summary>
        private async void OnClickStartGame()
        {
            // A start is also refused while the game play component reports that it is locked.
            if (_markStartGame || GamePlayComponent.Instance.inLocking)
            {
                return;
            }

            _markStartGame = true;
            
            await GamePlayComponent.Instance.StartGame();

            // The flag is cleared before Close, so the menu can start a game again if it is
            // reused.
            _markStartGame = false;
            Close();
            Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.playCount++;
        }

        private void OnClickAudio()
        {
            // The value is flipped and both icons are updated to match. Nothing is saved until the
            // settings panel is toggled.
            Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.audio =
                !Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.audio;

            _audioButton.GetChild("n6").visible = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.audio;
            _audioButton.GetChild("n7").visible = !Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.audio;
        }
        
        private void OnClickVibration()
        {
            Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.vibration =
                !Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.vibration;

            _vibrationButton.GetChild("n6").visible = Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.vibration;
            _vibrationButton.GetChild("n7").visible = !Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.vibration;
        }
        
        /// <summary>
        /// Switches between English and the device language. If the device language is English, the
        /// value stays English.
        /// </summary>
        private void OnClickLanguage()
        {
            if (Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.systemLanguage != SystemLanguage.English)
            {
                Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.systemLanguage =
                    SystemLanguage.English;
            }
            else
            {
                // Application.systemLanguage is the language reported by the device.
                Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.systemLanguage = Application.systemLanguage;
            }
            
            // The button label is refreshed so it shows the newly chosen language's abbreviation.
            _languageButton.GetChild("n7").text = LanguageHelper.GetLanguageAbbr();

            // Re-applies localized text to the whole view after the change.
            mainView.SetLanguage();
        }
        
        private void OnSubmitName()
        {
            // The name is stored in the preferences in memory and is saved later by
            // OnClickSetting.
            Singleton<PlayerPrefsServices>.sharedInstance.playerBaseData.playerName = _gTextInput.text;
        }
        
        private void OnClickToggle()
        {
            // Mode 0 switches to 1 and any other value switches to 0. The label follows the same
            // mapping that Init uses.
            if (Singleton<PlayerPrefsServices>.sharedInstance.playerExtensionData.gamePlayModel == 0)
            {
                Singleton<PlayerPrefsServices>.sharedInstance.playerExtensionData.gamePlayModel = 1;
                _toggleButton.GetChild("n0").text = LanguageHelper.GetLanguage(1204);
            }
            else
            {
                Singleton<PlayerPrefsServices>.sharedInstance.playerExtensionData.gamePlayModel = 0;
                _toggleButton.GetChild("n0").text = LanguageHelper.GetLanguage(1203);
            }
        }

        private async void OnClickControl()
        {
            // The skin window opens with no animation. RefreshSkin redraws the loaders whenever
            // RefreshCustomImage fires.
            await UIManager.Instance.LoadingAndOpen<SkinComponent>(animationType:WindowAnimationType.None);
        }

        /// <summary>
        /// Each toggle of the settings panel plays its open or close transition and saves the
        /// preferences, so the sound, vibration, name and mode changes are saved at this point.
        /// </summary>
        private async void OnClickSetting()
        {
            if (_settingButton.selected)
            {
                _t0.Play();
            }
            else
            {
                _t1.Play();
            }
            
            // Saving runs on every toggle, both when the panel opens and when it closes.
            Singleton<PlayerPrefsServices>.sharedInstance.Save();
        }

        /// <summary>
        /// Holds the stats window opened from the glory toggle, so that unselecting the toggle or
        /// closing this menu can close it.
        /// </summary>
        private GloryComponent _gloryComponent;
        private async void OnClickGlory()
        {
            Glory();
        }

        private async void Glory()
        {
            if (_gloryButton.selected)
            {
                _gloryComponent = await UIManager.Instance.LoadingAndOpen<GloryComponent>(animationType:WindowAnimationType.None);
            }
            else
            {
                // The null check covers unselecting the toggle when no window was ever opened.
                if (_gloryComponent != null)
                {
                    _gloryComponent.Close();
                    _gloryComponent = null;
                }
            }
        }

        /// <summary>
        /// The stats window opened from this menu is closed along with it.
        /// </summary>
        public override void Close()
        {
            if (_gloryComponent != null)
            {
                _gloryComponent.Close();
                _gloryComponent = null;
            }
            // Matches the listener added in Init, so an Init and Close pair leaves no RefreshSkin
            // handler behind.
            Core.Singleton<EventManager>.Instance.RemoveEventListener(CustomEventType.RefreshCustomImage, RefreshSkin);
            
            base.Close();
        }
    }
}
