/*
 * Gates every ad call on a persisted ad-removal flag stored under "gw_ad_remove", where 1 means
 * removed, and most calls log an "Ad_Analytics" event to TapDB. Init must run first: it reads the
 * flag, and only when ads are not removed does it mark the manager initialized, initialize the
 * shared ad manager and request ads. RequestAds and ShowInterstitial refuse to work until then,
 * while ShowBanner and ShowVideo check only the removal flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAdManager : com.norriria.gameworks.SingletonMono<GameAdManager>
{
	/// <value>true表示是否已经初始化了广告，未初始化则不能给用户显示</value>
    bool isInit = false;

    /// <summary>
    /// Cached copy of the persisted flag, refreshed by IsAdRemoved and Init and written by
    /// SetAdRemove; the show and hide methods read this cache, not the stored preference.
    /// </summary>
    bool isAdRemoved = false;

    /// <summary>
    /// 插屏广告计数器，默认5
    /// </summary>
    private static int mDefaultInstCounter = 5;

    public static int InstCounter { get { return mDefaultInstCounter; } }

	public bool IsAdRemoved()
	{
		// Any stored value other than 1, including the default 0 when the key is absent, counts as
		// not removed.
		int isRemoved = com.norriria.gameworks.XPlayerPrefs.GetInt("gw_ad_remove", 0);
		isAdRemoved = (isRemoved == 1);
        return isAdRemoved;
	}

    /// <summary>
    /// 初始化方法
    /// </summary>
    public void Init() {
        int isRemoved = com.norriria.gameworks.XPlayerPrefs.GetInt("gw_ad_remove", 0);
		isAdRemoved = (isRemoved == 1);

        // Returning here leaves isInit false, so later RequestAds or ShowInterstitial calls log
        // and do nothing.
        if(isAdRemoved) return;

        Debug.Log("GameAdManager init");
        isInit = true;
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.Init ();
        RequestAds ();
    }

	/// <summary>
	/// 设置广告去除状态(需要用户付钱)
	/// </summary>
	/// <param name="removed">If set to <c>true</c> removed.</param>
	public void SetAdRemove(bool removed)
	{
		int value = removed ? 1 : 0;
		com.norriria.gameworks.XPlayerPrefs.SetInt ("gw_ad_remove", value);
		// Saved at once so the flag survives a restart, and the cache is updated so calls in this
		// session see it immediately.
		com.norriria.gameworks.XPlayerPrefs.Save ();
		isAdRemoved = removed;
	}

    /// <summary>
    /// 请求广告
    /// </summary>
    public void RequestAds() {
		if (!isInit) {
			Debug.LogError ("GameAdManager is not init, return");
			return;
		}

		if(isAdRemoved) return;

		// The fetch is asynchronous and only changes the interstitial counter, not the requests
		// made below.
		FetchAdConfig ();

        Debug.Log ("GameAdManager RequestAds");
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetBannerPlugin().SetBannerLayout(com.norriria.gameworks.GameworksAdBannerGravity.BOTTOM, 320, 50);
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetBannerPlugin().RequestBanner ();
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetInstPlugin().RequestInterstitial ();
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetRewardPlugin().RequestReward ();

		Dictionary<string, object> properties = new Dictionary<string, object> ();
		properties.Add ("ad_request_success", 1);
		TapDB.onEvent ("Ad_Analytics", properties);
	}

    /// <summary>
    /// Shows the banner ad.
    /// </summary>
    public void ShowBanner()
    {
        if (isAdRemoved) return;
        Debug.Log("[GameAdManager]Show Banner ad");
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetBannerPlugin().ShowBanner();
		Dictionary<string, object> properties = new Dictionary<string, object> ();
		properties.Add ("ad_banner_show_success", 1);
		TapDB.onEvent ("Ad_Analytics", properties);
    }

    /// <summary>
    /// Removes the banner.
    /// </summary>
    public void RemoveBanner()
    {
        Debug.Log("[GameAdManager]Remove Banner ad");
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetBannerPlugin().HideBanner();
    }

    /// <summary>
    /// 隐藏一段时间后重新显示
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public void HideBannerForSeconds(int seconds)
    {
        if(isAdRemoved) return;
        Debug.Log("Hide Banner ad");
        // The banner reappears after seconds plus one more second, unless ads were removed in the
        // meantime.
        StartCoroutine(doHide(seconds));
    }
    IEnumerator doHide(int seconds)
    {
        yield return null;
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetBannerPlugin().HideBanner();
        yield return new WaitForSeconds(seconds);
        yield return new WaitForSeconds(1);
        // Rechecked after the wait because SetAdRemove may have run while the coroutine slept.
        if(isAdRemoved) yield break;
        com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetBannerPlugin().ShowBanner();
    }

    /// <summary>
    /// 展示插屏广告
    /// </summary>
    public void ShowInterstitial()
    {
		if (!isInit) {
			Debug.Log ("GameAdManager is not init, return");
			return;
		}

        if(isAdRemoved) return;
        Debug.Log("Show Interstitial ad");
		// The analytics event is sent only from the success callback; the failure callback does
		// nothing.
		com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetInstPlugin().ShowInterstitial(()=>{
			Dictionary<string, object> properties = new Dictionary<string, object> ();
			properties.Add ("ad_inst_show_success", 1);
			TapDB.onEvent ("Ad_Analytics", properties);
		}, ()=>{});
    }

    /// <summary> 尝试展示视频并获得奖励
    /// </summary>
    /// <param name="tempSuccessAction">广告观看成功的操作</param>
    /// <param name="failAction">广告观看失败的操作</param>
    public void ShowVideo(Action tempSuccessAction, Action failAction)
	{
		// Wraps the caller's reward so every success path, including the ad-removed one, runs the
		// reward and then logs the video success event.
		Action successAction = delegate() {
			tempSuccessAction();
			Dictionary<string, object> properties = new Dictionary<string, object> ();
			properties.Add ("ad_video_show_success", 1);
			TapDB.onEvent ("Ad_Analytics", properties);
		};

        if (isAdRemoved)
        {
            Debug.Log("video ad is removed, pass");
            // With ads removed the player gets the reward without watching anything.
            successAction();
            return;
        }
        Debug.Log("Show video ad");

        if (com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetRewardPlugin().IsVideoAdAvaliable())
        {
            com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetRewardPlugin().ShowRewardAd(successAction, failAction);
        }
        else
        {
			// Shows an alert saying the ad cannot be shown now, then runs the failure action and
			// logs a failure event.
			com.norriria.gameworks.GWCoreUtils.ShowAlertDialog ("网络错误", "暂时无法显示广告，请稍后重试");
			failAction ();
			Dictionary<string, object> properties = new Dictionary<string, object> ();
			properties.Add ("ad_video_show_fail", 1);
			TapDB.onEvent ("Ad_Analytics", properties);
        }
    }

	public bool getRewardOK()
	{
		// Reports only whether a video is loaded and ignores the removal flag, whereas ShowVideo
		// grants the reward directly when ads are removed.
		return com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetRewardPlugin().IsVideoAdAvaliable();
	}

    void FetchAdConfig()
    {
        string channelID = com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksTrackerMgr>.Instance.GetChannelID();
        string bundleName = "com.pujiadev.skipwork";

        com.norriria.gameworks.WelletecAdAdc.FetchWelletecAdcInfo(bundleName, channelID, (com.norriria.gameworks.webview.SimpleWebview.WebAdInfo info) => {
            if (info != null)
            {
                int count = -1;
                // A failed parse leaves count at 0, so a missing, malformed, zero or negative
                // value keeps the current counter; for example "3" sets it to 3.
                int.TryParse(info.cfg_show_rate, out count);
                if (count > 0) // 避免空值异常
                {
                    Debug.LogWarningFormat("[FetchAdConfig] fetch adc info, inst count :{0}, bundleID:{1}, channelID:{2}", count, bundleName, channelID);
                    mDefaultInstCounter = count; // 保持本地插屏显示的频率
                }
            }
        }, (err) => {
            // Errors are only logged, and the counter keeps its previous value.
            Debug.LogErrorFormat("[FetchAdConfig] ERROR {0}", err);
        });
    }
}
