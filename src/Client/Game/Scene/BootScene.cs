using Client.Framework.Scene;

namespace Client.Game.Scene
{
	/// <summary>
	/// The game's first scene: once SceneBase has booted, it goes on to the title.
	/// </summary>
	public class BootScene : SceneBase
	{
		public override void Initialize()
		{
			global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.Load("TitleScene", 0.25f, "ColorFadeTransition");
		}
	}
}
