/// <summary>
/// Builds app store links for the current platform: each URL property checks the running platform
/// on every read and fills the matching constant into a store address, falling back to a fixed web
/// address elsewhere.
/// </summary>
public class GameConsts
{
	public const string IOS_APPSTORE_APP_ID = "YOUR_IOS_APPSTORE_APP_ID";
	public const string BUNDLE_ID = "com.pujiadev.skipwork";
	//游戏详情页
	public static string GAME_INFO_URL
	{
		get
		{
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
			{
				return string.Format("market://details?id={0}",BUNDLE_ID);
			}
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
			{
				return string.Format("itms-apps://itunes.apple.com/app/id{0}", IOS_APPSTORE_APP_ID);
			}
			return "https://www.welletec8.example/";
		}
	}

	//评价
	public static string GAME_REVIEW_URL
	{
		get
		{
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
			{
				// On Android the review link is the same details page as the game info link.
				return string.Format("market://details?id={0}", BUNDLE_ID);
			}
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
			{
				// On iOS, unlike the info link, this opens the store's user reviews page through
				// https.
				return  string.Format("https://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id={0}&pageNumber=0&sortOrdering=2&mt=8", IOS_APPSTORE_APP_ID);
			}

			return "https://www.welletec8.example/";
		}
	}

	public static void IDFA_ACTIVATION()
	{
	}
}
