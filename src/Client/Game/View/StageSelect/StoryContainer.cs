/*
 * Hides its object on Initialize; Play takes an index and does no work.
 */
using UnityEngine;
using DG.Tweening;
using Client.Framework.Core;

namespace Client.Game.View.StageSelect
{
	public class StoryContainer : SystemBehaviour
	{
        public void Initialize()
        {
            SetActive(false);
        }

        public void Play(int index)
        {
        }
    }
}
