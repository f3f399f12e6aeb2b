/*
 * Shows one carousel icon for a drone or a controller. Either init call stores the config, points
 * the loader at the Main package item named by it, and sets isUnlock from the bag count. Awake
 * must run first so that the loader exists.
 */
using Common;
using Core;
using FairyGUI;
using Model;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "SkinItem")]
    public class SkinItem : UIComponent
    {
        private GLoader _gLoader;
        public DroneConfig droneConfig;
        public RemoteControlConfig remoteControlConfig;
        /// <summary>
        /// Holds the value from the last init call.
        /// </summary>
        public bool isUnlock;
        
        public override void Awake(GComponent view)
        {
            base.Awake(view);
            _gLoader=mainView.GetChild("icon").asLoader;
        }
        
        public async void InitWithDrone(DroneConfig droneConfig)
        {
            this.droneConfig = droneConfig;
            _gLoader.url = UIPackage.GetItemURL("Main", droneConfig.droneName);
            // An item count above zero counts as unlocked.
            isUnlock = BagComponent.Instance.GetItem(droneConfig.itemID).count > 0;
        }
        
        public async void InitWithRemote(RemoteControlConfig remoteControlConfig)
        {
            this.remoteControlConfig = remoteControlConfig;
            _gLoader.url = UIPackage.GetItemURL("Main", remoteControlConfig.controlName);
            isUnlock = BagComponent.Instance.GetItem(remoteControlConfig.itemID).count > 0;
        }
    }
}
