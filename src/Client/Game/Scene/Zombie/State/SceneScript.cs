/*
 * Script state that resets the Android back key and plays the script labelled GameSceneStage plus
 * the current stage number; its completion callback is empty, so this state itself changes to no
 * other state.
 */
using Client.Framwork.Behaviour;
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Scripts;
using Client.Framework.Native;
namespace Client.Game.Scene.Zombie.State
{
	public class SceneScript : FSMState<ZombieScene>
	{
		public SceneScript()
		{
		}

		public override void OnStart(object param)
		{
            var scriptName = "GameSceneStage" + entity.currentStage.ToString();
            SceneSingleton<AndroidBackKey>.Instance.Reset();
			SceneSingleton<ScriptEngine>.Instance.Play(scriptName, ()=>{
			});
		}

		public override void OnDestroy()
		{
		}
	}
}
