// Stand-in for the vendor share plug-in SocialConnector: the device's share sheet is not here, so
// a share is only logged.
namespace SocialConnector
{
	public static class SocialConnector
	{
		public static void Share(string text, string url, string imagePath)
		{
			UnityEngine.Debug.Log("Share: " + text + " " + url + " " + imagePath);
		}
	}
}
