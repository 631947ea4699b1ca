using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Behaviours
{
	/// <summary>
	/// A mask that darkens the screen except for one rect (the hole).
	/// </summary>
	public class MaskObserver : SystemBehaviour
	{
		[SerializeField] private RectTransform hole;

		public void SetRect(Rect rect)
		{
			hole.anchoredPosition = rect.position;
			hole.sizeDelta = rect.size;
		}
	}
}
