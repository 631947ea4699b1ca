using Client.Framework.Core;
using Client.Game.MathUtil;
using UnityEngine;

namespace Client.Game.View
{
	/// <summary>
	/// The portal drawn on an exit tile.
	/// </summary>
	public class EffectExit : SystemBehaviour
	{
		public void SetPosition(Vector3 dataPosition)
		{
			cachedTransform.localPosition = QuarterView.Instance.DataToQuarterPosition(dataPosition, -0.01f);
		}
	}
}
