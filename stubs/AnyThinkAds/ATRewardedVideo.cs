// Stand-in for the AnyThink ads SDK: rewarded video, served locally with no network; events are raised synchronously.
using System;
using System.Collections.Generic;

namespace AnyThinkAds.Api
{
    public class ATCallbackInfo
    {
        private readonly string _placementId;
        private readonly string _showId;
        private readonly Dictionary<string, string> _extra;

        public ATCallbackInfo(string placementId, string showId, Dictionary<string, string> extra)
        {
            _placementId = placementId;
            _showId = showId;
            _extra = extra ?? new Dictionary<string, string>();
        }

        public Dictionary<string, object> toDictionary() => new Dictionary<string, object>
        {
            { "id", _showId },
            { "adunit_id", _placementId },
            { "adunit_format", "RewardedVideo" },
            { "extra", _extra },
        };

        public Dictionary<string, object> toAdsourceDictionary() => new Dictionary<string, object>
        {
            { "adunit_id", _placementId },
            { "adsource_id", "local" },
        };
    }

    public class ATAdEventArgs : EventArgs
    {
        public ATAdEventArgs(string placementId, ATCallbackInfo callbackInfo)
        {
            this.placementId = placementId;
            this.callbackInfo = callbackInfo;
        }

        public string placementId { get; }
        public ATCallbackInfo callbackInfo { get; }
    }

    public class ATAdErrorEventArgs : ATAdEventArgs
    {
        public ATAdErrorEventArgs(string placementId, ATCallbackInfo callbackInfo, string errorCode, string errorMessage)
            : base(placementId, callbackInfo)
        {
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }

        public string errorCode { get; }
        public string errorMessage { get; }
    }

    public class ATRewardedVideoAdClient
    {
        public event EventHandler<ATAdEventArgs> onAdLoadEvent;
        public event EventHandler<ATAdErrorEventArgs> onAdLoadFailureEvent;
        public event EventHandler<ATAdEventArgs> onAdVideoStartEvent;
        public event EventHandler<ATAdEventArgs> onAdVideoEndEvent;
        public event EventHandler<ATAdErrorEventArgs> onAdVideoFailureEvent;
        public event EventHandler<ATAdEventArgs> onAdClickEvent;
        public event EventHandler<ATAdEventArgs> onRewardEvent;
        public event EventHandler<ATAdEventArgs> onAdVideoCloseEvent;

        // placement id -> extras of the ad loaded for it
        private readonly Dictionary<string, Dictionary<string, string>> _ready = new Dictionary<string, Dictionary<string, string>>();
        private int _shows;

        internal void Load(string placementId, Dictionary<string, string> extra)
        {
            if (string.IsNullOrEmpty(placementId))
            {
                onAdLoadFailureEvent?.Invoke(this, new ATAdErrorEventArgs(placementId, new ATCallbackInfo(placementId, "", extra), "-1", "empty placement id"));
                return;
            }
            _ready[placementId] = extra;
            onAdLoadEvent?.Invoke(this, new ATAdEventArgs(placementId, new ATCallbackInfo(placementId, "", extra)));
        }

        internal bool IsReady(string placementId) => placementId != null && _ready.ContainsKey(placementId);

        internal void Show(string placementId)
        {
            if (!IsReady(placementId))
            {
                onAdVideoFailureEvent?.Invoke(this, new ATAdErrorEventArgs(placementId, new ATCallbackInfo(placementId, "", null), "-2", "no ad ready"));
                return;
            }
            // Used up before the events, so a reload from inside a handler makes a new ad ready.
            var info = new ATCallbackInfo(placementId, (++_shows).ToString(), _ready[placementId]);
            _ready.Remove(placementId);
            var args = new ATAdEventArgs(placementId, info);
            // All four events fire back to back inside showAd, and onAdClickEvent never fires. The
            // SDK raises start, end and reward while the video plays, close when the viewer closes
            // it, and click only when the ad is tapped.
            onAdVideoStartEvent?.Invoke(this, args);
            onAdVideoEndEvent?.Invoke(this, args);
            onRewardEvent?.Invoke(this, args);
            onAdVideoCloseEvent?.Invoke(this, args);
        }
    }

    public class ATRewardedVideo
    {
        private static ATRewardedVideo _instance;
        public static ATRewardedVideo Instance => _instance ??= new ATRewardedVideo();

        public ATRewardedVideoAdClient client { get; } = new ATRewardedVideoAdClient();

        public void loadVideoAd(string placementId, Dictionary<string, string> pDictionary) => client.Load(placementId, pDictionary);
        public bool hasAdReady(string placementId) => client.IsReady(placementId);
        public void showAd(string placementId) => client.Show(placementId);
    }
}
