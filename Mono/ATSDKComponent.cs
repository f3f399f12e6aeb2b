/*
 * Wraps the AnyThink rewarded-video SDK for the game. On Awake the component becomes the shared
 * instance, subscribes its handlers to the SDK client's events and requests ads for placements
 * that have none ready. Callers check IsADReady, then call ShowRewardedAD with a callback. The
 * SDK's reward, close and play-failure events later report through that stored callback: true for
 * a reward, false otherwise. A failed load triggers another non-forced preload and a reward
 * triggers a forced one, so the component keeps trying to have an ad waiting, while the ad-source
 * loading and bidding handlers only log the SDK's callback data.
 */
using Core;
using System;
using System.Collections.Generic;
using AnyThinkAds.Api;
using UnityEngine;
namespace Mono
{
    public class ATSDKComponent : Entity
    {
        /// <summary>
        /// Placements are tried in array order; loading, readiness checks and showing all walk this
        /// list, so the first ready entry wins.
        /// </summary>
        private string[] _placementIds = new string[] { "YOUR_PLACEMENT_ID" };
        /// <summary>
        /// Holds the caller's result callback between ShowRewardedAD and the SDK events; it is
        /// cleared only after a reward.
        /// </summary>
        private Action<bool> _rewardedCallback;
        public static ATSDKComponent Instance { get; set; }
        [CustomMethod(CustomMethodType.Awake)]
        public async void Awake()
        {
            // Instance is set before any listener is attached, so the handlers and other
            // components see the same object.
            Instance = this;
            // Listeners are attached before the first load request so that no load event arrives
            // unhandled.
            AddRewardedListener();
            PreLoadRewarded(false);
        }
        private void AddRewardedListener()
        {
            // Each call subscribes one more copy of every handler; in the shown code it runs only
            // from Awake.
            ATRewardedVideo.Instance.client.onAdLoadEvent += onAdLoad;
            ATRewardedVideo.Instance.client.onAdLoadFailureEvent += onAdLoadFail;
            ATRewardedVideo.Instance.client.onAdVideoStartEvent += onAdVideoStartEvent;
            ATRewardedVideo.Instance.client.onAdVideoEndEvent += onAdVideoEndEvent;
            ATRewardedVideo.Instance.client.onAdVideoFailureEvent += onAdVideoPlayFail;
            ATRewardedVideo.Instance.client.onAdClickEvent += onAdClick;
            ATRewardedVideo.Instance.client.onRewardEvent += onReward;
            ATRewardedVideo.Instance.client.onAdVideoCloseEvent += onAdVideoClosedEvent;
        }
        
        /// <summary>
        /// With forceReload true every placement is requested again even if it already has an ad
        /// ready; with false only placements without a ready ad are loaded.
        /// </summary>
        public void PreLoadRewarded(bool forceReload)
        {
            for (int i = 0; i < _placementIds.Length; i++)
            {
                if (forceReload)
                {
                    // A fresh, empty extra-parameter dictionary is passed on each load request.
                    ATRewardedVideo.Instance.loadVideoAd(_placementIds[i], new Dictionary<string, string>());
                    continue;
                }
                // Example with two placements where only the first has an ad ready: a non-forced
                // call loads just the second.
                if (ATRewardedVideo.Instance.hasAdReady(_placementIds[i]) == false)
                    ATRewardedVideo.Instance.loadVideoAd(_placementIds[i], new Dictionary<string, string>());
            }
        }
        /// <summary>
        /// 是否能显示广告
        /// </summary>
        public bool IsADReady()
        {
            // Returns true as soon as any placement reports a ready ad, and false when none does
            // or the list is empty.
            for (int i = 0; i < _placementIds.Length; i++)
            {
                if(ATRewardedVideo.Instance.hasAdReady(_placementIds[i]))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 显示广告
        /// </summary>
        public void ShowRewardedAD(Action<bool> callback)
        {
            string placementId = "";
            // Picks the first placement with a ready ad; placementId keeps its initial value when
            // none is ready.
            for (int i = 0; i < _placementIds.Length; i++)
            {
                if (ATRewardedVideo.Instance.hasAdReady(_placementIds[i]))
                {
                    placementId = _placementIds[i];
                    break;
                }
            }
            // Stored before showing so the SDK events below can report to it; a reward uses it up.
            _rewardedCallback = callback;
            // Readiness is checked again before showing, so showAd is called only when the chosen
            // placement still reports a ready ad.
            if (ATRewardedVideo.Instance.hasAdReady(placementId))
            {
                ATRewardedVideo.Instance.showAd(placementId);
            }
        }
        public void onAdLoad(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer callback onAdLoad :" + erg.placementId);
        }

        public void onAdLoadFail(object sender, ATAdErrorEventArgs erg)
        {
            LogHelper.Trace("Developer callback onAdLoadFail :" + erg.placementId);
            // A failed load re-runs the non-forced preload, which re-requests every placement
            // still lacking an ad, not only the one that failed.
            PreLoadRewarded(false);
        }

        public void onAdVideoStartEvent(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer onAdVideoStartEvent------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toDictionary()));
        }
        public void onAdVideoEndEvent(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer onAdVideoEndEvent------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toDictionary()));
        }
        public void onAdVideoPlayFail(object sender, ATAdErrorEventArgs erg)
        {
            LogHelper.Trace("Developer onAdVideoClosedEvent------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.errorMessage));
            // Play failure reports false to the caller through the stored callback.
            _rewardedCallback?.Invoke(false);
        }
        public void onAdClick(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer callback onAdClick :" + erg.placementId);
        }
        public void onReward(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer onReward------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toDictionary()));
            // The reward reports true once, then forces a fresh load so another ad can be ready
            // for the next showing.
            _rewardedCallback?.Invoke(true);
            _rewardedCallback = null;
            PreLoadRewarded(true);
        }
        public void onAdVideoClosedEvent(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer onAdVideoClosedEvent------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toDictionary()));
            // Closing without a reward reports false; after a reward the callback is already gone.
            _rewardedCallback?.Invoke(false);
        }
        /// <summary>
        /// This and the following ad-source handlers only log the SDK's per-source data as JSON;
        /// the failure handlers add the error code and message.
        /// </summary>
        public void startLoadingADSource(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer startLoadingADSource------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toAdsourceDictionary()));

        }
        public void finishLoadingADSource(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer finishLoadingADSource------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toAdsourceDictionary()));

        }
        public void failToLoadADSource(object sender, ATAdErrorEventArgs erg)
        {
            LogHelper.Trace("Developer failToLoadADSource------erg.errorCode:" + erg.errorCode + "---erg.errorMessage:" + erg.errorMessage + "->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toAdsourceDictionary()));

        }
        public void startBiddingADSource(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer startBiddingADSource------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toAdsourceDictionary()));
        }
        public void finishBiddingADSource(object sender, ATAdEventArgs erg)
        {
            LogHelper.Trace("Developer finishBiddingADSource------->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toAdsourceDictionary()));

        }
        public void failBiddingADSource(object sender, ATAdErrorEventArgs erg)
        {
            LogHelper.Trace("Developer failBiddingADSource------erg.errorCode:" + erg.errorCode + "---erg.errorMessage:" + erg.errorMessage + "->" + AnyThinkAds.ThirdParty.LitJson.JsonMapper.ToJson(erg.callbackInfo.toAdsourceDictionary()));

        }

    }
}
