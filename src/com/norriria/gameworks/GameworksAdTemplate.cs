using System;
using UnityEngine;

namespace com.norriria.gameworks
{
    /// <summary>
    /// An ad network plugin as GameworksAdMgr hands it out: one component that may serve banner,
    /// interstitial and rewarded video.
    /// </summary>
    public abstract class GameworksAdTemplate : MonoBehaviour
    {
        public abstract void Init();

        public abstract void RequestBanner();

        public abstract void RequestInterstitial();

        public abstract void RequestReward();

        /// <summary>
        /// Plays a rewarded video; successCallback runs when it has been watched, failCallback when
        /// none could be played.
        /// </summary>
        public abstract void ShowRewardAd(Action successCallback, Action failCallback);

        public abstract void ShowBanner();

        public abstract void HideBanner();

        public abstract void ShowInterstitial(Action successCallback, Action failCallback);

        public abstract void SetBannerListener(IGameworksAdBannerListener adBannerListener);

        public abstract void SetBannerLayout(GameworksAdBannerGravity gravity, int width, int height);

        public abstract bool IsVideoAdAvaliable();
    }
}
