/*
 * Extends the shared debug menu for the title scene with three buttons. One clears stage progress
 * and restarts from BootScene, one jumps to StageSelectScene, and one deletes every saved
 * preference.
 */
using Client.Framework.Core;
using Client.Framework.Networks.Http;
using Client.Framework.Scripts;
using Client.Framework.Scene;
using Client.Framework.UI;
using Client.Framework.Pools;
using Client.Framework.Behaviours;
using Client.Framework.Effects;
using Client.Framework.Localization;
using Client.Framework.Sounds;
using Client.Game.Controller.Infection;

namespace Client.Game.Scene.Zombie
{
    public class TitleSceneDebug : CommonSceneDebug
    {
        protected override void SetupDebugMenu()
        {
            base.SetupDebugMenu();

            this.AddButton("進捗Reset", () => {
                Singleton<StageInfo>.Instance.DebugClear();
                GameSingleton<SceneManager>.Instance.Load("BootScene", 0.25f, "ColorFadeTransition");
            });
            this.AddButton("StageSelect", () => {
                GameSingleton<SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
            });
            // Deletes saved preferences but stays in the current scene, unlike the two buttons
            // above.
            this.AddButton("データリセット", () => {PlayerPrefsEx.DeleteAll();});
        }
    }
}
