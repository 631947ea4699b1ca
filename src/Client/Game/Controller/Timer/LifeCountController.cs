using Client.Framework.Core;

namespace Client.Game.Controller.Timer
{
	/// <summary>
	/// The player's lives (hearts), saved on every change; a new player starts with MaxLife.
	/// </summary>
	public class LifeCountController : SceneSingleton<LifeCountController>
	{
		public const int MaxLife = 5;

		private enum SaveKey
		{
			CurrentLife,
		}

		public int currentLife
		{
			get { return PlayerPrefsEx.GetInt(SaveKey.CurrentLife.ToString(), MaxLife); }
		}

		public void AddLife(int count)
		{
			PlayerPrefsEx.SetInt(SaveKey.CurrentLife.ToString(), currentLife + count, true);
		}
	}
}
