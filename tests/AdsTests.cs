/*
 * Drives the ad manager, the AdMob plugin, the ad-offering dialogs, the ad cool-down and the store
 * purchases through the headless engine, advancing time with Engine.Frames and Engine.Seconds.
 * Private fields of the plugin, config and SDK objects are read and written by reflection to stand
 * in for a device build or for the SDK raising events. Engine.TakeLog is also called with its
 * result dropped, so that the assertions after it see only lines logged later.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Client.Framework.Core;
using Client.Framework.Purchases;
using Client.Game;
using Client.Game.Controller.Timer;
using Client.Game.View.Dialog;
using com.norriria.gameworks;
using GoogleMobileAds.Api;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Client.Game.Controller;
using Client.Game.Dialog;
using Client.Framework.UI.Dialog;
using Xunit;

namespace Game.Tests
{
	public class AdsTests : EngineTest
	{
		/// <summary>
		/// The button is the child named after the dialog's field; Transform.Find matches direct
		/// children only.
		/// </summary>
		static Button ButtonOf(Component dialog, string field) => dialog.transform.Find(field).GetComponent<Button>();

		[Fact]
		public void DesktopAdsGoThroughThePcPluginAndEachVideoRewardsOnce()
		{
			var ads = SingletonMono<GameAdManager>.Instance;
			// Called before Init, the manager only logs that it is not initialised and shows
			// nothing.
			ads.ShowInterstitial();
			Assert.Contains("GameAdManager is not init, return", Engine.TakeLog());

			ads.Init();
			// On the desktop, Init picks the PC plugin for rewarded videos.
			Assert.IsType<GameworksAdPCStub>(SingletonMono<GameworksAdMgr>.Instance.GetRewardPlugin());
			ads.ShowBanner();
			ads.ShowInterstitial();
			Assert.Contains(Engine.TakeLog(), l => l.Contains("ad_inst_show_success=1"));

			int success = 0, fail = 0;
			// The video rewards once and never fails, even after the 3 seconds that also cover the
			// one-second banner hide: (1, 0).
			ads.ShowVideo(() => success++, () => fail++);
			ads.HideBannerForSeconds(1);
			Engine.Seconds(3);
			Assert.Equal((1, 0), (success, fail));
		}

		[Fact]
		public void RemovedAdsRewardWithoutAVideoAndStayRemovedAfterARestart()
		{
			// With ads removed, ShowVideo calls the success callback at once and shows nothing.
			SingletonMono<GameAdManager>.Instance.SetAdRemove(true);
			int success = 0;
			SingletonMono<GameAdManager>.Instance.ShowVideo(() => success++, () => { });
			Assert.Equal(1, success);
			Assert.Contains("video ad is removed, pass", Engine.TakeLog());

			// After a restart the removal still holds, and the test expects Init to log none of
			// its start-up.
			Engine.Reset();
			var ads = SingletonMono<GameAdManager>.Instance;
			Assert.True(ads.IsAdRemoved());
			ads.Init();
			ads.ShowInterstitial();
			Assert.DoesNotContain("GameAdManager init", Engine.TakeLog());
		}

		[Fact]
		public void AdmobPluginWithNoUnitIdsReportsEachFailureOnce()
		{
			// With no config the plugin has no unit ids, so each request fails.
			var admob = new GameObject("ads").AddComponent<GameworksAdmobAd>();
			admob.Init();
			admob.RequestReward();
			admob.RequestInterstitial();
			int success = 0, fail = 0;
			admob.ShowRewardAd(() => success++, () => fail++);
			admob.ShowInterstitial(() => success++, () => fail++);
			// After two frames each show has reported one failure and no success: (0, 2).
			Engine.Frames(2);
			Assert.False(admob.IsVideoAdAvaliable());
			Assert.Equal((0, 2), (success, fail));
		}

		/// <summary>Runs the body with an AdMob plugin whose config holds unit ids, as a device build's would.</summary>
		static void WithAdmob(System.Action<GameworksAdmobAd> body)
		{
			// The config holds four unit ids, one each for the app, banner, interstitial and
			// video.
			var config = ScriptableObject.CreateInstance<ScriptableGWADConfig>();
			Set(config, "AdConfigureIDs", new Dictionary<string, string> { { "admob.appid", "app" }, { "admob.banner", "banner" }, { "admob.inst", "inst" }, { "admob.video", "video" } });
			var configField = typeof(GameworksAdMgr).GetField("mScriptableGWADConfig", BindingFlags.NonPublic | BindingFlags.Static);
			// The config sits in a private static field; the finally block clears it so later
			// tests start with none.
			configField.SetValue(null, config);
			try
			{
				var admob = new GameObject("ads").AddComponent<GameworksAdmobAd>();
				admob.Init();
				body(admob);
			}
			finally { configField.SetValue(null, null); }
		}

		/// <summary>The SDK raising one of an ad's events.</summary>
		static void Raise(object ad, string name, System.EventArgs args) =>
			((System.Delegate)ad.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ad))?.DynamicInvoke(ad, args);

		[Fact]
		public void AdmobRewardsOnlyAVideoWatchedToTheEnd()
		{
			WithAdmob(admob =>
			{
				admob.RequestReward();
				int success = 0, fail = 0;
				admob.ShowRewardAd(() => success++, () => fail++);
				Assert.Equal((1, 0), (success, fail));
				// Closed before its end: the SDK sends no reward.
				typeof(RewardBasedVideoAd).GetField("OnAdRewarded", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(RewardBasedVideoAd.Instance, null);
				// The reward handlers were cleared just before, so this close counts as a failure
				// and the totals become (1, 1).
				admob.ShowRewardAd(() => success++, () => fail++);
				Assert.Equal((1, 1), (success, fail));
			});
		}

		[Fact]
		public void AdmobRetriesEachAdTypeOnItsOwnAfterEveryFailedLoad()
		{
			WithAdmob(admob =>
			{
				admob.RequestReward();
				admob.RequestInterstitial();
				// Drops the log of the first requests so that only reloads after failures are
				// counted.
				Engine.TakeLog();
				// Six rewarded-video load failures, each followed by 11 seconds, must each bring
				// one reward reload: six in all.
				for (int i = 0; i < 6; i++)
				{
					Raise(RewardBasedVideoAd.Instance, "OnAdFailedToLoad", new AdFailedToLoadEventArgs { Message = "no fill" });
					Engine.Seconds(11);
				}
				// The interstitial object is the plugin's private interstitialAd field; its single
				// failure must bring exactly one interstitial reload, not tied to the reward
				// retries.
				Raise(typeof(GameworksAdmobAd).GetField("interstitialAd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(admob), "OnAdFailedToLoad", new AdFailedToLoadEventArgs { Message = "no fill" });
				Engine.Seconds(11);
				var log = Engine.TakeLog();
				Assert.Equal(6, log.Count(l => l.Contains("HandleRewardBasedVideoLoaded")));
				Assert.Single(log, l => l.Contains("HandleOnInstAdLoaded"));
			});
		}

		[Fact]
		public void AppRateReportsTheBackgroundWhenTheAppPauses()
		{
			// Reading Instance creates the singleton before Init runs.
			_ = SingletonMono<GameworksAppRate>.Instance;
			GameworksAppRate.Init();
			Engine.TakeLog();
			// A pause logs the move to the background; a resume, sent with false, logs nothing of
			// it.
			Engine.SendToAll("OnApplicationPause", true);
			Assert.Contains("AppGoesToBackground", Engine.TakeLog());
			Engine.SendToAll("OnApplicationPause", false);
			Assert.DoesNotContain("AppGoesToBackground", Engine.TakeLog());
		}

		[Fact]
		public void StageStartDialogOffersTheVideoOnlyOutsideItsIntervalAndAnswersOnce()
		{
			var dialog = Engine.BuildSceneObject<StageStartDialog>();
			var results = new List<StageStartDialog.Result>();
			// With no interval saved, the movie button is enabled and the item button is not.
			dialog.Show(3, 0, results.Add);
			Assert.True(dialog.IsActive());
			Assert.True(ButtonOf(dialog, "movieButton").interactable);
			Assert.False(ButtonOf(dialog, "itemButton").interactable);

			// With an interval of 2 saved and 1 as the second argument, the button is off and the
			// text counts 2 stages; setting the interval back to 0 enables it again.
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(), 2);
			dialog.Show(3, 1, results.Add);
			Assert.False(ButtonOf(dialog, "movieButton").interactable);
			Assert.Equal("Video in 2 stages", dialog.transform.Find("movieCountText").GetComponent<Text>().text);
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(), 0);
			dialog.Show(3, 1, results.Add);
			Assert.True(ButtonOf(dialog, "movieButton").interactable);

			// Only the first of two clicks is answered; after 20 frames the dialog has closed.
			dialog.OnClickMovieFastButton();
			dialog.OnClickNormalButton();
			Engine.Frames(20);
			Assert.Equal(new[] { StageStartDialog.Result.MovieFast }, results);
			Assert.False(dialog.IsActive());
		}

		[Fact]
		public void ClearResultAndHeartHealDialogsReportTheChoice()
		{
			var clear = Engine.BuildSceneObject<ClearResultDialog>();
			var stars = Enumerable.Range(0, 3).Select(i => new GameObject("star" + i)).ToList();
			typeof(ClearResultDialog).GetField("starList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(clear, stars);
			var clearResults = new List<ClearResultDialog.Result>();
			clear.Show(10, 2, clearResults.Add);
			// This exit, made before 2 seconds have passed, gives no result; the clicks after the
			// wait give Movie and then OK.
			clear.OnClickExit();
			Engine.Seconds(2);
			clear.OnClickMovie();
			clear.OnClickExit();
			Assert.Equal(new[] { ClearResultDialog.Result.Movie, ClearResultDialog.Result.OK }, clearResults);
			// With 2 as the second argument, the third star ends up inactive.
			Assert.False(stars[2].activeSelf);

			var heal = Engine.BuildSceneObject<HeartHealDialog>();
			var healResults = new List<HeartHealDialog.Result>();
			heal.Show(healResults.Add);
			Assert.True(ButtonOf(heal, "movieButton").interactable);
			// The cool-down key is the same name as the MovieHealHeart constant used in the next
			// test.
			AdTimeController.StartCoolDown(GameConfig.AnalyticsVideoType.MovieHealHeart.ToString());
			heal.Show(healResults.Add);
			Assert.False(ButtonOf(heal, "movieButton").interactable);
			Assert.False(ButtonOf(heal, "gemButton").interactable);
			// The handlers are called directly, so Movie is still reported although its button is
			// not interactable.
			heal.OnClickMovie();
			heal.OnClickCancel();
			Assert.Equal(new[] { HeartHealDialog.Result.Movie, HeartHealDialog.Result.Cancel }, healResults);
		}

		[Fact]
		public void AdCoolDownCountsDownFromTheWatchAndSurvivesARestart()
		{
			// No cool-down has been started, so the time left is 0.
			const string key = "MovieHealHeart";
			Assert.Equal(0, AdTimeController.GetRestTime(key, 600));
			AdTimeController.StartCoolDown(key);
			Engine.Reset();
			// The range allows up to 2 seconds to pass between the start and the check; the string
			// is expected to show ten minutes, or 9:59 or 9:58.
			Assert.InRange(AdTimeController.GetRestTime(key, 600), 598, 600);
			Assert.Matches("^(10:00|09:5[89])$", AdTimeController.GetRestTimeString(key));
			// With a length of 0 nothing is left to wait.
			Assert.Equal(0, AdTimeController.GetRestTime(key, 0));
		}

		[Fact]
		public void DesktopStoreRefusesAnUnpaidBuy()
		{
			const string item = "com.obvotix.infection.item0";
			var answers = new List<string>();
			GameIAPManager.Init();
			// Buys, waits a second for the desktop store dialog to appear, then presses its buy
			// button.
			void Buy()
			{
				GameIAPManager.BuyItem(item, id => answers.Add("paid " + id), answers.Add);
				Engine.Seconds(1);
				Object.FindObjectOfType<FakeStoreDialog>().OnClickBuy();
			}
			Buy();
			HostStore.Pay(item);
			Buy();
			// The unpaid buy answers through the failure callback first; after HostStore.Pay the
			// same item succeeds.
			Assert.Equal(new[] { "unpaid " + item, "paid " + item }, answers);
		}

		[Fact]
		public void PurchasesAnswerUnpaidUnlessTheStoreIsMadeToPay()
		{
			var controller = Engine.BuildSceneObject<PurchaserController>();
			var bought = new List<string>();
			controller.onBuySuccess = bought.Add;
			int closed = 0;
			controller.ShowItemDialog(() => closed++);
			Engine.Frames(5);
			var dialog = controller.transform.Find("dialog").GetComponent<PurchaseDialog>();
			Assert.True(dialog.IsActive());
			// An unpaid item buys nothing and opens a message dialog; closing it calls the close
			// callback once.
			dialog.OnClickButtons(PurchaserController.ConsumableItemList[0]);
			Engine.Frames(20);
			Assert.Empty(bought);
			Assert.True(SceneSingleton<DialogManager>.Instance.IsActive());
			SceneSingleton<DialogManager>.Instance.CurrentDialogClose();
			Engine.Frames(20);
			Assert.Equal(1, closed);

			var item = PurchaserController.ConsumableItemList[1];
			// Once paid, the purchase succeeds, the close callback runs a second time and the
			// saved buy count for this item becomes 1.
			HostStore.Pay(item);
			controller.ShowItemDialog(() => closed++);
			Engine.Frames(5);
			dialog.OnClickButtons(item);
			Engine.Frames(20);
			Assert.Equal(new[] { item }, bought);
			Assert.Equal(2, closed);
			Assert.Equal(1, PlayerPrefsEx.GetInt("PurchaserBuyCount202"));
		}
	}
}
