using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#if !NO_WARNINGS

using GoogleMobileAds.Api;

namespace com.norriria.gameworks {
    public class GameworksAdmobAd : GameworksAdTemplate {
        private BannerView bannerView;
        private BannerView bannerView2;
        private InterstitialAd interstitialAd;
        private RewardBasedVideoAd rewardBasedVideoAd;
        private AdRequest interstirialRequest;
        private AdRequest VideoRequest;

        public class AdmobConfig {
            public static string GetAppId() {
                return GameworksAdMgr.GetConfig().GetAdConfigureID("admob.appid");
            }

            public static string GetBannerId() {
                return GameworksAdMgr.GetConfig().GetAdConfigureID("admob.banner");
            }

            public static string GetInstId() {
                return GameworksAdMgr.GetConfig().GetAdConfigureID("admob.inst");
            }

            public static string GetVideoId() {
                return GameworksAdMgr.GetConfig().GetAdConfigureID("admob.video");
            }
        }

        private bool mInitialized = false;

        private IGameworksAdBannerListener gameworksAdBannerListener;

        public override void Init() {
            CheckAllID();
            if (!bHasAppId) return;
            
            Debug.Log("GameworksAdmobAd::Init()");
            mInitialized = true;

            MobileAds.Initialize(AdmobConfig.GetAppId());
        }
        bool bHasAppId = true;
        bool bHasBannerId = true;
        bool bHasInstId = true;
        bool bHasVideoId = true;
        private void CheckAllID() {
            if (string.IsNullOrEmpty(AdmobConfig.GetAppId()) ||
                AdmobConfig.GetAppId() == "0") {
                bHasAppId = false;
                bHasBannerId = false;
                bHasInstId = false;
                bHasVideoId = false;
                return;
            }
            if (string.IsNullOrEmpty(AdmobConfig.GetBannerId()) ||
                AdmobConfig.GetBannerId() == "0") {
                bHasBannerId = false;
            }
            if (string.IsNullOrEmpty(AdmobConfig.GetInstId()) ||
                AdmobConfig.GetInstId() == "0") {
                bHasInstId = false;
            }
            if (string.IsNullOrEmpty(AdmobConfig.GetVideoId()) ||
                AdmobConfig.GetVideoId() == "0") {
                bHasVideoId = false;
            }
        }

		public override void SetBannerListener(IGameworksAdBannerListener adBannerListener){
			this.gameworksAdBannerListener = adBannerListener;
		}
        private AdPosition baseGravity = AdPosition.Bottom;
        private AdSize baseAdSize = AdSize.Banner;
        public override void SetBannerLayout(GameworksAdBannerGravity gravity, int width, int  height) {
            // 设置 Banner 展示的位置.
            if (gravity == GameworksAdBannerGravity.BOTTOM) {
                baseGravity = AdPosition.Bottom;
            } else if (gravity == GameworksAdBannerGravity.TOP) {
                baseGravity = AdPosition.Top;
            } else {
                // ignore;
            }

            // 设置 Banner 宽高.
            if (width == 320 && height == 50) {
                baseAdSize = AdSize.SmartBanner;
            } else if (width == 320 && height == 90) {
                baseAdSize = AdSize.SmartBanner;
            } else if (width == 320 && height == 100) {
                baseAdSize = AdSize.SmartBanner;
            } else if (width == 320 && height == 250) {
                baseAdSize = AdSize.MediumRectangle;
            } else {
                // ignore;
            }

        }

        public override void RequestBanner()
		{
            if (!bHasBannerId) return;

            if (bannerView != null) {
                return;
            }
            
			// Create a banner with the configured size and position.
            this.bannerView = new BannerView(AdmobConfig.GetBannerId(), baseAdSize, baseGravity);

            // Called when an ad request has successfully loaded.
			this.bannerView.OnAdLoaded += this.HandleOnBannerAdLoaded;
            // Called when an ad request failed to load.
			this.bannerView.OnAdFailedToLoad += this.HandleOnBannerAdFailedToLoad;
            // Called when an ad is clicked.
			this.bannerView.OnAdOpening += this.HandleOnBannerAdOpened;
            // Called when the user returned from the app after an ad click.
			this.bannerView.OnAdClosed += this.HandleOnBannerClosed;
		}

        public override void RequestInterstitial()
		{
            if (!bHasInstId) return;

			// Initialize an InterstitialAd.
            this.interstitialAd = new InterstitialAd(AdmobConfig.GetInstId());

            // Called when an ad request has successfully loaded.
			this.interstitialAd.OnAdLoaded += this.HandleOnInstAdLoaded;
            // Called when an ad request failed to load.
			this.interstitialAd.OnAdFailedToLoad += this.HandleOnInstAdFailedToLoad;
            // Called when an ad is clicked.
			this.interstitialAd.OnAdOpening += this.HandleOnInstAdOpened;
            // Called when the user returned from the app after an ad click.
			this.interstitialAd.OnAdClosed += this.HandleOnInstAdClosed;

            // Create an empty ad request.
            this.interstirialRequest = new AdRequest.Builder().Build();
           
            // Load the interstitial with the request.
            this.interstitialAd.LoadAd(this.interstirialRequest);
        }

		public override void RequestReward()
		{
            if (!bHasVideoId) return;

            this.rewardBasedVideoAd = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;

            // Called when an ad request has successfully loaded.
            this.rewardBasedVideoAd.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
            this.rewardBasedVideoAd.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            this.rewardBasedVideoAd.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
            this.rewardBasedVideoAd.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
            // Called when the user has watched the video to the end.
            this.rewardBasedVideoAd.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
            this.rewardBasedVideoAd.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
            // Called when the user returned from the app after an ad click.
            this.rewardBasedVideoAd.OnAdClosed -= this.HandleRewardBasedVideoClosed;
            this.rewardBasedVideoAd.OnAdClosed += this.HandleRewardBasedVideoClosed;

            // Create an empty ad request.
            AdRequest request = new AdRequest.Builder().Build();
            // Load the rewarded video ad with the request.
            this.rewardBasedVideoAd.LoadAd(request, AdmobConfig.GetVideoId());
		}

        public override bool IsVideoAdAvaliable()
        {
            if (!bHasVideoId) return false;

            if (this.rewardBasedVideoAd != null) {
                return this.rewardBasedVideoAd.IsLoaded ();
            }
            return false;
        }

        Action onVideoComplete;
        Action onVideoFail;
        bool isVideoRewarded = false;

		public override void ShowRewardAd( Action successCallback, Action failCallback){

            if (this.rewardBasedVideoAd == null || !mInitialized || !bHasVideoId)
            {
                failCallback();
                return;
            }
            Debug.Log("GameworksAdmobAds: show video ad " + this.rewardBasedVideoAd.IsLoaded());
            onVideoComplete = successCallback;
            onVideoFail = failCallback;
            isVideoRewarded = false;
            if (this.rewardBasedVideoAd.IsLoaded()) {
                this.rewardBasedVideoAd.Show();
            } else {
                onVideoFail();
            }

		}

		public override void ShowBanner(){

            if (!bHasBannerId) return;

            if (this.bannerView == null) {
                this.RequestBanner();
            }
            if (bannerView2 == null) {
                bannerView2 = new BannerView("YOUR_ADMOB_BANNER2_UNIT_ID", AdSize.MediumRectangle, AdPosition.Center);
                this.bannerView2.OnAdLoaded += this.HandleOnBannerAdLoaded;
                this.bannerView2.OnAdFailedToLoad += this.HandleOnBannerAdFailedToLoad;
                this.bannerView2.OnAdOpening += this.HandleOnBannerAdOpened;
                this.bannerView2.OnAdClosed += this.HandleOnBannerClosed;
            }
            //并发加载banner(加载不分先后)
            AdRequest request = new AdRequest.Builder().Build();
            this.bannerView.LoadAd(request);
            this.bannerView2.LoadAd(request);
		}

		public override void HideBanner(){
            if (this.bannerView2 != null) {
                this.bannerView2.Destroy();
            }
            this.bannerView2 = null;

            if (!bHasBannerId) return;

            if (this.bannerView != null) {
                this.bannerView.Destroy ();
            }
            this.bannerView = null;
		}

        bool isInstOpened = false;
        Action onInstComplete;
        Action onInstFail;
        public override void ShowInterstitial( Action successCallback, Action failCallback){

            isInstOpened = false;
            onInstComplete = successCallback;
            onInstFail = failCallback;

            if (this.interstitialAd == null || !bHasInstId) {
                onInstFail ();
                return;
            }
            Debug.Log("GameworksAdmobAds: show inst ad " + this.interstitialAd.IsLoaded());
            if (this.interstitialAd.IsLoaded()) {
                this.interstitialAd.Show();
            } else {
                onInstFail ();
            }
		}

        #region Banner Listener

        #region 1.广告事件回调
        /// <summary>
        /// Banner广告被关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOnBannerClosed(object sender, EventArgs e) {
            if (gameworksAdBannerListener != null) {
                gameworksAdBannerListener.OnBannerClosed("admob");
            }
        }

        /// <summary>
        /// Banner广告被点击(在谷歌里边会点击跳转到另外一个App)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOnBannerAdOpened(object sender, EventArgs e) {
            Debug.Log("[Admob]HandleOnBannerAdOpened event received");
            if (gameworksAdBannerListener != null) {
                gameworksAdBannerListener.OnBannerClicked("admob");
            }
        }

        /// <summary>
        /// Banner广告请求错误
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
            Debug.Log("[Admob]HandleOnBannerAdFailedToLoad event received");

            if (gameworksAdBannerListener != null) {
                gameworksAdBannerListener.OnBannerFailed(e.Message);
            }
        }

        /// <summary>
        /// Banner广告加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOnBannerAdLoaded(object sender, EventArgs e) {
            Debug.Log("[Admob]HandleOnBannerAdLoaded event received");

            if (gameworksAdBannerListener != null) {
                gameworksAdBannerListener.OnBannerLoaded("admob");
            }
        }
        #endregion
        #endregion

        #region Inst Listener

        IEnumerator reloadInstAd() {
            yield return new WaitForSeconds (10);
            inst_retry_times--;
            interstitialAd.Destroy ();
            RequestInterstitial ();
            yield return 0;
        }

        /// <summary>
        /// 插屏广告加载关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOnInstAdClosed(object sender, EventArgs e) {

            Debug.Log("[Admob]HandleOnInstAdClosed event received");
            //结束之后重新再加载一次
            interstitialAd.Destroy ();
            RequestInterstitial ();

            if (isInstOpened) {
                if (onInstComplete != null) {
                    onInstComplete ();
                    onInstFail = null;
                    onInstComplete = null;
                } else {
                    if (onInstFail != null) {
                        onInstFail ();
                    }
                    onInstFail = null;
                    onInstComplete = null;
                }
            }

            isInstOpened = false;
        }

        /// <summary>
        /// 插屏广告被点击(在谷歌里边会点击跳转到另外一个App)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOnInstAdOpened(object sender, EventArgs e) {
            Debug.Log("[Admob]HandleOnInstAdOpened event received");
            isInstOpened = true;
        }

        int inst_retry_times = 5;
        private void HandleOnInstAdFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
            Debug.Log("[Admob]HandleOnInstAdFailedToLoad event received" + e.Message);
            if (inst_retry_times > 0) {
                StartCoroutine (reloadInstAd ());
            }
        }

        private void HandleOnInstAdLoaded(object sender, EventArgs e) {
            Debug.Log("[Admob]HandleOnInstAdLoaded event received");
            inst_retry_times = 5;
        }
        #endregion

        #region Video response delegate method
        int video_retry_times = 5;
        IEnumerator reloadVideoAd() {
            yield return new WaitForSeconds (10);
            video_retry_times--;
            RequestReward ();
            yield return 0;
        }
        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            Debug.Log("[Admob]HandleRewardBasedVideoFailedToLoad" + e.Message);
            if (video_retry_times > 0) {
                StartCoroutine (reloadVideoAd ());
            }
        }

        private void HandleRewardBasedVideoLoaded(object sender, EventArgs e)
        {
            Debug.Log("[Admob]HandleRewardBasedVideoLoaded event received");
            video_retry_times = 5;
        }

        private void HandleRewardBasedVideoRewarded(object sender, Reward e)
        {
            Debug.Log("[Admob]HandleRewardBasedVideoRewarded event received");
            isVideoRewarded = true;
        }

        private void HandleRewardBasedVideoClosed(object sender, EventArgs e)
        {
            Debug.Log("[Admob]HandleRewardBasedVideoClosed event received");
            if (isVideoRewarded) {
                if (onVideoComplete != null) {
                    onVideoComplete ();
                }
            } else if (onVideoFail != null) {
                onVideoFail ();
            }
            onVideoComplete = null;
            onVideoFail = null;
            RequestReward ();
        }
        #endregion
    }
}

#endif
