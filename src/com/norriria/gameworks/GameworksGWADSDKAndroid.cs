using System;

namespace com.norriria.gameworks
{
    /// <summary>
    /// Ad plugin over the publisher's Android ad SDK (GWADSDK). The SDK loads its ads by itself, so
    /// the requests do nothing, and it has no query for a loaded video: a video that cannot play is
    /// reported through the failure callback.
    /// </summary>
    public class GameworksGWADSDKAndroid : GameworksAdTemplate, IGWADSDKBannerCallback
    {
        private IGameworksAdBannerListener bannerListener;

        public override void Init()
        {
            GWADSDK.Instance.Initialize();
            GWADSDK.Instance.SetBannerListener(this);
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
            GWADSDK.Instance.ShowVideoAd(successCallback, failCallback);
        }

        public override void ShowBanner()
        {
            GWADSDK.Instance.ShowBannerAd();
        }

        public override void HideBanner()
        {
            GWADSDK.Instance.HideBannerAd();
        }

        public override void ShowInterstitial(Action successCallback, Action failCallback)
        {
            GWADSDK.Instance.ShowInterstitialAd(successCallback, failCallback);
        }

        public override void SetBannerListener(IGameworksAdBannerListener adBannerListener)
        {
            bannerListener = adBannerListener;
        }

        /// <summary>
        /// The SDK sizes its banner itself; only the edge is passed on.
        /// </summary>
        public override void SetBannerLayout(GameworksAdBannerGravity gravity, int width, int height)
        {
            GWADSDK.Instance.SetBannerLayoutGravity(gravity == GameworksAdBannerGravity.TOP ? GWADSDK.GWADBannerGravity.TOP : GWADSDK.GWADBannerGravity.BOTTOM);
        }

        public override bool IsVideoAdAvaliable()
        {
            return true;
        }

        public void onBannerShow(string msg)
        {
            if (bannerListener != null)
            {
                bannerListener.OnBannerLoaded(msg);
            }
        }

        public void onBannerClose(string msg)
        {
            if (bannerListener != null)
            {
                bannerListener.OnBannerClosed(msg);
            }
        }

        public void onBannerError(string msg)
        {
            if (bannerListener != null)
            {
                bannerListener.OnBannerFailed(msg);
            }
        }
    }
}
