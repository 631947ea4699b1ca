using Client.Framework.Core;
using Client.Game.Controller.Infection;

namespace Client.Game.Model
{
	/// <summary>
	/// How far the player has come, read from the saved stage progress.
	/// </summary>
	public class StageClearLevel : Singleton<StageClearLevel>
	{
		/// <summary>
		/// The furthest stage reached.
		/// </summary>
		public int ForwordStageIndex()
		{
			return Singleton<StageInfo>.Instance.GetForwordStage();
		}

		/// <summary>
		/// The clear level of a stage: 1 once it has been cleared, else 0.
		/// </summary>
		public int NormalStageClearLevel(int stage)
		{
			return Singleton<StageInfo>.Instance.GetResult(stage) == StageInfo.Result.Clear ? 1 : 0;
		}
	}
}
