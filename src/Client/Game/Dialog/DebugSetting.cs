using Client.Framework.Core;

namespace Client.Game.Dialog
{
    /// <summary>
    /// Debug switches of the scene, kept in PlayerPrefs under their SaveKey names; an unset switch
    /// is 0.
    /// </summary>
    public class DebugSetting : SceneSingleton<DebugSetting>
    {
        public enum SaveKey
        {
            /// <summary> 1: the puzzle AI scores each slide instead of picking one at random </summary>
            PuzzleDebugCalcAI,
        }

        public int Get(SaveKey key)
        {
            return PlayerPrefsEx.GetInt(key.ToString());
        }
    }
}
