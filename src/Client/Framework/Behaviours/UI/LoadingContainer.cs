using Client.Framework.Core;

namespace Client.Framework.Behaviours.UI
{
	/// <summary>
	/// The scene's loading overlay, shown and hidden with SetActive while the game waits.
	/// </summary>
	public class LoadingContainer : SceneSingleton<LoadingContainer>
	{
	}
}
