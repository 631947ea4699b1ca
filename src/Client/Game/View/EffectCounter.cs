using Client.Framework.Core;
using Client.Game.MathUtil;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View
{
	/// <summary>
	/// The number drawn on a counter floor: how many more may cross it before it falls.
	/// </summary>
	public class EffectCounter : SystemBehaviour
	{
		[SerializeField] private Text countText;

		public void SetPosition(Vector3 dataPosition)
		{
			cachedTransform.localPosition = QuarterView.Instance.DataToQuarterPosition(dataPosition, -0.02f);
		}

		public void SetCount(int count)
		{
			countText.text = count.ToString();
		}
	}
}
