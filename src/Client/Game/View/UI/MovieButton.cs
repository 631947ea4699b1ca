/*
 * Reward-video button whose look follows the remaining wait time. At zero or below it shows the
 * heart and enables the button only if the ad plugin reports a video available; otherwise it shows
 * a gray countdown and disables the button.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.UI
{
    public class MovieButton : SystemBehaviour
    {
        [SerializeField]
        Button button = null;

        [SerializeField]
        GameObject heart = null;

        [SerializeField]
        Text restTimeText = null;

        [SerializeField]
        Text messageText = null;

        [SerializeField]
        GameObject fukidashi = null;

        public void Set(int restTime)
        {
            // restTime of 0 or less is the ready case, and the speech bubble appears only when an
            // ad can play.
            if (restTime <= 0)
            {
                heart.SetActive(true);
                restTimeText.gameObject.SetActive(false);
                button.interactable = com.norriria.gameworks.GameworksAdMgr.Instance.GetRewardPlugin().IsVideoAdAvaliable();
                if (com.norriria.gameworks.GameworksAdMgr.Instance.GetRewardPlugin().IsVideoAdAvaliable())
                {
                    restTimeText.color = Color.white;
                    messageText.color = Color.white;
                    fukidashi.SetActive(true);
                }
                else
                {
                    restTimeText.color = Color.gray;
                    messageText.color = Color.gray;
                    fukidashi.SetActive(false);
                }
            }
            else if (restTime > 0)
            {
                // The heart, countdown and bubble are swapped only on the first countdown call
                // after the ready state; later calls just update the text and colors.
                if (heart.activeSelf)
                {
                    heart.SetActive(false);
                    restTimeText.gameObject.SetActive(true);
                    fukidashi.SetActive(false);
                }
                button.interactable = false;
                restTimeText.text = Utility.UnixToMMSS(restTime);
                restTimeText.color = Color.gray;
                messageText.color = Color.gray;
            }
        }
    }
}
