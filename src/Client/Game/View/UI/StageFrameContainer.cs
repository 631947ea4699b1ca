/*
 * Stage select frame that shows a stage number, plus score and status text chosen by the stage
 * result, and reports the stage number when clicked.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;
using Client.Game.Controller.Infection;
using Client.Framework.Localization;

namespace Client.Game.View.UI
{
    public class StageFrameContainer : SystemBehaviour
    {
        [SerializeField]
        Text stageText = null;

        [SerializeField]
        Text statusText = null;

        [SerializeField]
        Text scoreText = null;

        [SerializeField]
        GameObject forwordFrame;

        int stageIndex = 0;

        /// <summary>
        /// No-op default, so clicks before a handler is set do nothing.
        /// </summary>
        public System.Action<int> onClicked = (int a) => { };

        public void SetData(int stage, int score, StageInfo.Result status)
        {
            stageText.text = stage.ToString();
            // The displayed stage number is also the value that OnClick reports.
            stageIndex = stage;
            // Open shows the score label with no status; Close clears both; any other result shows
            // the score as a percent, for example 85 as "85%", with the status label.
            if (status == StageInfo.Result.Open)
            {
                // Labels are looked up by key through the LocalizeManager singleton.
                scoreText.text = GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_FRAME_SCORE");
                statusText.text = string.Empty;
            }
            else if (status == StageInfo.Result.Close)
            {
                scoreText.text = string.Empty;
                statusText.text = string.Empty;
            }
            else
            {
                scoreText.text = score.ToString() + "%";
                statusText.text = GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_FRAME_STATUS");
            }
            // Every SetData call hides the forward frame, so SetForword must be called after
            // SetData to show it.
            forwordFrame.gameObject.SetActive(false);
        }

        public void SetForword()
        {
            forwordFrame.gameObject.SetActive(true);
        }

        public void OnClick()
        {
            onClicked(stageIndex);
        }
    }
}
