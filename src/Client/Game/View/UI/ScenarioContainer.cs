/*
 * Displays a scenario overlay. SetText shows the root and the comment, and shows the loading text
 * only when the comment is null or empty. SetBg hides the background for an empty name or
 * otherwise loads the sprite from Sprites/Scenarios/Bgs/ under that name, and SetBackColor shows a
 * tinted backdrop. Shake runs a DOTween anchor-position shake on the background for 1 second with
 * strength 30 and vibrato 10, then calls onComplete. Hide only deactivates the root, leaving texts
 * and images as they were.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Client.Framework.Behaviours.UI;
using Client.Framework.Behaviours;
using Client.Framework.Sounds;
using Client.Game.Controller.Route;
using Client.Framework.Core;
using DG.Tweening;

namespace Client.Game.View.UI
{
    public class ScenarioContainer : SystemBehaviour
    {
        [SerializeField, ReadOnlyInInspector]
		GameObject root = default;

        [SerializeField, ReadOnlyInInspector]
        Text comment = default;

		[SerializeField, ReadOnlyInInspector]
		public Text loadingText = default;

        [SerializeField, ReadOnlyInInspector]
        Image bgImage = default;

        [SerializeField, ReadOnlyInInspector]
        Image backImage = default;

        public void SetText(string text)
        {
            root.SetActive(true);

            comment.text = text;
            loadingText.gameObject.SetActive(string.IsNullOrEmpty(text));
        }

        public void SetTextColor(Color color)
        {
            comment.color = color;
            // The loading text takes the same color so both texts match.
            loadingText.color = color;
        }

        public void SetBg(string bg)
        {
            if (string.IsNullOrEmpty(bg))
            {
                bgImage.gameObject.SetActive(false);
            }
            else
            {
                bgImage.gameObject.SetActive(true);
                bgImage.sprite = GameSingleton<ResourceManager>.Instance.GetSprite("Sprites/Scenarios/Bgs/" + bg, bg);
            }
        }

        public void SetBackColor(Color color)
        {
            backImage.gameObject.SetActive(true);
            backImage.color = color;
        }

        public void Shake(Action onComplete)
        {
            bgImage.GetComponent<RectTransform>().DOShakeAnchorPos(1.0f, 30, 10)
                .OnComplete(() => {
                    onComplete();
                });
        }

		public void Hide()
        {
			root.SetActive(false);
        }
    }
}
