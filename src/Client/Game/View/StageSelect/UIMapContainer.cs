/*
 * Shows the stage-select map HUD: hearts for the current lives, the heart refill time, the area
 * name, a mission button and a mission banner. Update rewrites the banner only when
 * Utility.GetUnixTime changes and inserts the current weekday name, so the text is rebuilt at most
 * once per time step. OnLifeRecover reads the life count from LifeCountController, and
 * OnLifeUpdate receives the remaining-time text from its caller.
 */
using Client.Game.Controller.Timer;
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Core;
using Client.Framework.UI.Tween;
using DG.Tweening;
using Client.Framework.Behaviours;
using System.Collections.Generic;

namespace Client.Game.View.StageSelect
{
	public class UIMapContainer : SystemBehaviour
	{
		[SerializeField] private List<GameObject> heartList;
		[SerializeField] private Text heartRestTimeText;
		[SerializeField] private Text areaNameText;
		[SerializeField] private Button addHeartButton;
        [SerializeField] private GameObject missionButton;
        [SerializeField] private Text missionCommentText;

        /// <summary>
        /// Last time value seen by Update; it starts at 0, so the first frame normally writes the
        /// banner.
        /// </summary>
        private long time;

        void Update()
        {
            var unixtime = Utility.GetUnixTime();

            if (time != unixtime)
            {
                time = unixtime;
                if (missionCommentText != null)
                {
                    missionCommentText.text = string.Format("{0}ミッション開催中!", DateTimeEx.Now.ToString("dddd", DateTimeEx.cultureInfo));
                }
            }
        }

        public void SetAreaName(string name)
		{
			areaNameText.text = name;
		}

        public void SetMissionButton(bool active)
        {
            missionButton.SetActive(active);
        }

        public void OnLifeRecover(int addCount)
		{
			// All hearts are hidden first and then the first life entries are shown, so a drop in
			// lives clears hearts: life 3 with five hearts shows the first three.
			foreach (var obj in heartList)
			{
				if (obj == null)
				{
					continue;
				}

				obj.SetActive(false);
			}

            // ライフのカウント + カウントが0以下ならボタンを押せる
			var life = SceneSingleton<LifeCountController>.Instance.currentLife;
            for (var i = 0; i < life; i++)
			{
				if (heartList[i] != null)
				{
					heartList[i].SetActive(true);
				}
			}

			if (addHeartButton != null)
			{
                // The add-heart button only accepts taps when no lives remain.
                addHeartButton.interactable = life == 0;
                addHeartButton.GetComponent<Image>().raycastTarget = life == 0;
            }
		}

		public void OnLifeUpdate(string time)
		{
			if (heartRestTimeText != null)
			{
				heartRestTimeText.text = time;
			}
		}
	}
}
