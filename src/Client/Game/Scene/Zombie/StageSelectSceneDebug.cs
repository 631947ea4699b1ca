/*
 * Adds debug menu entries that overwrite saved progress values and then reload a scene so the
 * change shows.
 */
using UnityEngine;

namespace Client.Game.Scene.Zombie {
  public class StageSelectSceneDebug : CommonSceneDebug {

    protected override void SetupDebugMenu() {
      base.SetupDebugMenu();

      // int.Parse throws FormatException on non-numeric input, so nothing is saved or reloaded in
      // that case.
      base.AddInputField("ポイント", (string input) => {
        int point = int.Parse(input);
        Framework.Core.PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentPoint.ToString(), point, true);
        Framework.Core.GameSingleton<Framework.Scene.SceneManager>.Instance
        .Load("StageSelectScene", 0.25f, "ColorFadeTransition");
      });

      base.AddInputField("forwardStage", (string input) => {
        int forwardStage = int.Parse(input);
        // Writes the ForwordStage pref directly, sets the same stage as current with an Open
        // result, then reloads the stage select screen.
        Framework.Core.PlayerPrefsEx.SetInt("ForwordStage", forwardStage, true);
        Client.Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.SetCurrentStage(forwardStage);
        Client.Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.SetResult(forwardStage, Client.Game.Controller.Infection.StageInfo.Result.Open);
        Framework.Core.GameSingleton<Framework.Scene.SceneManager>.Instance
        .Load("StageSelectScene", 0.25f, "ColorFadeTransition");
      });

      // Sets two saved values to 0 and restarts from BootScene.
      base.AddButton("チュートリReset", () => {
        Framework.Core.PlayerPrefsEx.SetInt("GameSceneStage6", 0, true);
        Framework.Core.PlayerPrefsEx.SetInt("StageSelectSceneStage15", 0, true);
        Framework.Core.GameSingleton<Framework.Scene.SceneManager>.Instance
        .Load("BootScene", 0.25f, "ColorFadeTransition");
      });

      base.AddButton("StageReset", () => {
        // Clears stage data through StageInfo before restarting from BootScene.
        Client.Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.DebugClear();
        Framework.Core.GameSingleton<Framework.Scene.SceneManager>.Instance
        .Load("BootScene", 0.25f, "ColorFadeTransition");
      });

      base.AddButton("MasterReload", () => {
        // Sets MaterForceUpdated to 0 before restarting from BootScene.
        Framework.Core.PlayerPrefsEx.SetInt("MaterForceUpdated", 0, true);
        Framework.Core.GameSingleton<Framework.Scene.SceneManager>.Instance
        .Load("BootScene", 0.25f, "ColorFadeTransition");
      });

    }
  }
}
