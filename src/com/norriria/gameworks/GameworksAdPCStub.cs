/*
 * Ad backend that implements GameworksAdTemplate with no-op calls. GameworksAdMgr picks it in the
 * editor, on platforms other than Android and iOS, or when the config is missing or names no known
 * provider. Show calls report success at once, so game flow continues without ads.
 */
using System;
using UnityEngine;

//广告在电脑平台的实现

namespace com.norriria.gameworks
{
    [DisallowMultipleComponent]
    public class GameworksAdPCStub : GameworksAdTemplate
    {
        public GameworksAdPCStub()
        {
        }

        public override void Init()
        {
            Debug.LogWarning("[GameworksAdPCStub::Init] Init GameworksAdPCStub");
        }

        public override void RequestBanner()
        {
        }

        public override void RequestInterstitial()
        {
        }

        public override void RequestReward()
        {
        }

        public override void ShowRewardAd(Action successCallback, Action failCallback)
        {
            // Reports success immediately with no ad shown. A null callback is skipped, and
            // failCallback is never called.
            successCallback?.Invoke();
        }

        public override void ShowBanner()
        {
        }

        public override void HideBanner()
        {
        }

        public override void ShowInterstitial(Action successCallback, Action failCallback)
        {
            successCallback?.Invoke();
        }

        public override void SetBannerListener(IGameworksAdBannerListener adBannerListener)
        {
        }

        public override void SetBannerLayout(GameworksAdBannerGravity gravity, int width, int height)
        {
        }

        /// <summary>
        /// Returns true unconditionally, so reward flows are never blocked here.
        /// </summary>
        public override bool IsVideoAdAvaliable()
        {
            return true;
        }
    }
}
