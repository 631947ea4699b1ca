using Client.Framework.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Puzzle
{
	/// <summary>
	/// The puzzle screen's score frame. The score text is set by whoever listens to the stage's
	/// score; AddPoint bumps the frame each time points come in.
	/// </summary>
	public class UIContainer : SystemBehaviour
	{
		[SerializeField] private Text scoreText;

		public void AddPoint()
		{
			var scoreTransform = scoreText.transform;
			scoreTransform.localScale = Vector3.one * 1.2f;
			scoreTransform.DOScale(Vector3.one, 0.2f);
		}
	}
}
